/*
 * Reads and maintains prayer requests in a MySQL prayer_requests table, plus a separate
 * prayer_list_people table that links person ids to a scope label and an owner id. Several of the
 * list readers first call CreatePrayerRequestsTable, which opens the shared connection, creates
 * the table, adds any missing columns and disconnects. They then reconnect to run their own
 * SELECT. Each full-record reader maps the same 13 columns, in the same order, onto a
 * PrayerRequest and converts the four TINYINT flags through ReadFlag. On failure a reader logs the
 * error, may show a dialog, and returns whatever rows it had read. The prayer_list_people helpers
 * create their table once per instance, then list, add, remove or check entries with parameterized
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MySqlConnector;
using System.Globalization;
using PrineZo.Jobs;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Returns prayer requests that are inactive (Active=0) or answered (Answered=1),
        /// excluding records tied to classes/notifications and anything the approval
        /// workflow left pending, rejected or moved.
        /// </summary>
        public List<PrayerRequest> GetClosedPrayerRequests()
        {
            // The list is returned empty both when no rows match and when the connection cannot be
            // opened, so callers cannot tell those two cases apart.
            List<PrayerRequest> prayerRequests = new List<PrayerRequest>();
            // The schema step runs before the query so that class_id, notification_id and
            // approval_status exist. The create statement lacks the first two, and without them
            // the WHERE clause would fail on an older table.
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return prayerRequests;
            }

            try
            {
                // A row is closed if either flag qualifies. For example, active=1 with answered=1
                // is included, and active=0 with answered=0 is also included. approval_status NULL
                // or 'Approved' passes, while 'Pending', 'Rejected' or 'Moved' drops the row, as
                // does any nonzero class_id or notification_id.
                string sql = @"SELECT id, submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active FROM prayer_requests WHERE (active = 0 OR answered = 1) AND (approval_status IS NULL OR approval_status NOT IN ('Pending', 'Rejected', 'Moved')) AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0);";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();

                // Ordinals 0 to 12 follow the SELECT column order exactly, so reordering the
                // column list means renumbering every GetXxx and ReadFlag call below. A NULL
                // column leaves that property at its default value.
                while (reader.Read())
                {
                    PrayerRequest prayerRequest = new PrayerRequest();

                    if (!reader.IsDBNull(0))
                    {
                        prayerRequest.Id = reader.GetInt32(0);
                    }

                    if (!reader.IsDBNull(1))
                    {
                        prayerRequest.FirstName = reader.GetString(1);
                    }

                    if (!reader.IsDBNull(2))
                    {
                        prayerRequest.LastName = reader.GetString(2);
                    }

                    if (!reader.IsDBNull(3))
                    {
                        prayerRequest.Email = reader.GetString(3);
                    }

                    if (!reader.IsDBNull(4))
                    {
                        prayerRequest.Phone = reader.GetString(4);
                    }

                    if (!reader.IsDBNull(5))
                    {
                        prayerRequest.SummarizedPrayerRequest = reader.GetString(5);
                    }

                    if (!reader.IsDBNull(6))
                    {
                        prayerRequest.FullPrayerRequest = reader.GetString(6);
                    }

                    if (!reader.IsDBNull(7))
                    {
                        prayerRequest.DateSubmitted = reader.GetDateTime(7);
                    }

                    if (!reader.IsDBNull(8))
                    {
                        prayerRequest.DateUpdated = reader.GetDateTime(8);
                    }

                    if (!reader.IsDBNull(9))
                    {
                        // The four flag columns go through ReadFlag, so a TINYINT delivered as a
                        // number or as a bool yields the same result.
                        prayerRequest.IncludeInPowerPoint = ReadFlag(reader, 9);
                    }

                    if (!reader.IsDBNull(10))
                    {
                        prayerRequest.StaffOnly = ReadFlag(reader, 10);
                    }

                    if (!reader.IsDBNull(11))
                    {
                        prayerRequest.Answered = ReadFlag(reader, 11);
                    }

                    if (!reader.IsDBNull(12))
                    {
                        prayerRequest.Active = ReadFlag(reader, 12);
                    }
                    
                    prayerRequests.Add(prayerRequest);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                // Rows already added before the exception stay in the list and are returned along
                // with the error report.
                ReportPrayerQuery("Get closed prayer requests from database Error", ex);
            }

            // Every exception inside the try is caught, so this disconnect runs on both success
            // and failure.
            DisconnectFromMySqlDatabase();

            return prayerRequests;
        }


        /// <summary>
        /// Returns active requests marked for the presentation. Staff-only requests, class-private
        /// requests and requests linked to a class or notification are left out.
        /// </summary>
        public List<PrayerRequest> GetActivePrayerRequestsToIncludeInPowerPoint()
        {
            List<PrayerRequest> prayerRequests = new List<PrayerRequest>();
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return prayerRequests;
            }

            try
            {
                // NULL counts as "not staff only" and "not class private". Unlike the closed and
                // all-request queries, there is no approval_status condition here, so an active
                // Pending row with include_in_powerpoint=1 is returned.
                string sql = @"SELECT id, submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active FROM prayer_requests WHERE active = 1 AND include_in_powerpoint = 1 AND (staff_only = 0 OR staff_only IS NULL) AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0) AND (class_private = 0 OR class_private IS NULL);";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();

                // The same 13-column ordinal mapping as the closed-request reader.
                while (reader.Read())
                {
                    PrayerRequest prayerRequest = new PrayerRequest();

                    if (!reader.IsDBNull(0))
                    {
                        prayerRequest.Id = reader.GetInt32(0);
                    }

                    if (!reader.IsDBNull(1))
                    {
                        prayerRequest.FirstName = reader.GetString(1);
                    }

                    if (!reader.IsDBNull(2))
                    {
                        prayerRequest.LastName = reader.GetString(2);
                    }

                    if (!reader.IsDBNull(3))
                    {
                        prayerRequest.Email = reader.GetString(3);
                    }

                    if (!reader.IsDBNull(4))
                    {
                        prayerRequest.Phone = reader.GetString(4);
                    }

                    if (!reader.IsDBNull(5))
                    {
                        prayerRequest.SummarizedPrayerRequest = reader.GetString(5);
                    }

                    if (!reader.IsDBNull(6))
                    {
                        prayerRequest.FullPrayerRequest = reader.GetString(6);
                    }

                    if (!reader.IsDBNull(7))
                    {
                        prayerRequest.DateSubmitted = reader.GetDateTime(7);
                    }

                    if (!reader.IsDBNull(8))
                    {
                        prayerRequest.DateUpdated = reader.GetDateTime(8);
                    }

                    if (!reader.IsDBNull(9))
                    {
                        prayerRequest.IncludeInPowerPoint = ReadFlag(reader, 9);
                    }

                    if (!reader.IsDBNull(10))
                    {
                        prayerRequest.StaffOnly = ReadFlag(reader, 10);
                    }

                    if (!reader.IsDBNull(11))
                    {
                        prayerRequest.Answered = ReadFlag(reader, 11);
                    }

                    if (!reader.IsDBNull(12))
                    {
                        prayerRequest.Active = ReadFlag(reader, 12);
                    }

                    prayerRequests.Add(prayerRequest);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                // On failure, any rows read so far are still returned.
                ReportPrayerQuery("Get active prayer requests to include in PowerPoint from database Error", ex);
            }

            DisconnectFromMySqlDatabase();

            return prayerRequests;
        }

        /// <summary>
        /// Returns every active prayer request (Active = 1) regardless of PowerPoint or staff-only flags.
        /// </summary>
        /// <remarks>
        /// Runs on its own dedicated connection so it never shares the static <see cref="MelronorConnection"/>.
        /// </remarks>
        public List<PrayerRequest> GetActivePrayerRequests()
        {
            List<PrayerRequest> prayerRequests = new List<PrayerRequest>();
            CreatePrayerRequestsTable();

            MySqlConnection connection = null;
            try
            {
                // A null result means no connection could be opened, and the empty list is
                // returned.
                connection = OpenDedicatedConnection(ConnectionAuthorization);
                if (connection == null)
                {
                    // Returning inside the try still passes through finally. Because connection is
                    // null there, nothing is disposed.
                    return prayerRequests;
                }

                // Class/notification-linked records stay out; staff-only and PowerPoint
                // flags are left to callers.
                string sql = @"SELECT id, submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active FROM prayer_requests WHERE active = 1 AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0)";
                // The using blocks dispose the reader and then the command before finally disposes
                // the connection, so the connection is never released while the reader is open.
                using (MySqlCommand command = new MySqlCommand(sql, connection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PrayerRequest prayerRequest = new PrayerRequest();

                        if (!reader.IsDBNull(0))
                        {
                            prayerRequest.Id = reader.GetInt32(0);
                        }

                        if (!reader.IsDBNull(1))
                        {
                            prayerRequest.FirstName = reader.GetString(1);
                        }

                        if (!reader.IsDBNull(2))
                        {
                            prayerRequest.LastName = reader.GetString(2);
                        }

                        if (!reader.IsDBNull(3))
                        {
                            prayerRequest.Email = reader.GetString(3);
                        }

                        if (!reader.IsDBNull(4))
                        {
                            prayerRequest.Phone = reader.GetString(4);
                        }

                        if (!reader.IsDBNull(5))
                        {
                            prayerRequest.SummarizedPrayerRequest = reader.GetString(5);
                        }

                        if (!reader.IsDBNull(6))
                        {
                            prayerRequest.FullPrayerRequest = reader.GetString(6);
                        }

                        if (!reader.IsDBNull(7))
                        {
                            prayerRequest.DateSubmitted = reader.GetDateTime(7);
                        }

                        if (!reader.IsDBNull(8))
                        {
                            prayerRequest.DateUpdated = reader.GetDateTime(8);
                        }

                        if (!reader.IsDBNull(9))
                        {
                            prayerRequest.IncludeInPowerPoint = ReadFlag(reader, 9);
                        }

                        if (!reader.IsDBNull(10))
                        {
                            prayerRequest.StaffOnly = ReadFlag(reader, 10);
                        }

                        if (!reader.IsDBNull(11))
                        {
                            prayerRequest.Answered = ReadFlag(reader, 11);
                        }

                        if (!reader.IsDBNull(12))
                        {
                            prayerRequest.Active = ReadFlag(reader, 12);
                        }

                        prayerRequests.Add(prayerRequest);
                    }
                }
            }
            catch (Exception ex)
            {
                ReportPrayerQuery("Get active prayer requests from database Error", ex);
            }
            finally
            {
                // Disposal is wrapped so that an error while closing cannot replace the list being
                // returned.
                if (connection != null)
                {
                    try
                    {
                        connection.Dispose();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            // A logging failure is swallowed here as well, so finally itself never
                            // throws.
                            SimpleFileLogger.LogError("Failed to close the prayer request connection", ex);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return prayerRequests;
        }

        /// <summary>
        /// Returns one "first,last,phone,email" string per row across the whole table. There is no
        /// filter on active, approval or class links.
        /// </summary>
        public List<string> GetPrayerRequestors()
        {
            List<string> prayerRequests = new List<string>();
            
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return prayerRequests;
            }

            try
            {
                string sql = @"SELECT submitter_firstname, submitter_lastname, phone, email FROM prayer_requests;";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // A NULL field becomes an empty slot, but all three commas are always written.
                    // For example, a first name X, a NULL last name, a phone P and a NULL email
                    // give "X,,P,".
                    string requestor = "";
                    
                    if (!reader.IsDBNull(0))
                    {
                        requestor += reader.GetString(0);
                    }

                    requestor += ",";

                    if (!reader.IsDBNull(1))
                    {
                        requestor += reader.GetString(1);
                    }

                    requestor += ",";

                    if (!reader.IsDBNull(2))
                    {
                        requestor += reader.GetString(2);
                    }

                    requestor += ",";

                    if (!reader.IsDBNull(3))
                    {
                        requestor += reader.GetString(3);
                    }

                    prayerRequests.Add(requestor);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                // This path logs at error level and always shows a dialog, whatever thread it runs
                // on, unlike ReportPrayerQuery.
                SimpleFileLogger.LogError("Get prayer requestors from database Error", ex);
                OwnedDialog.ShowMessage("Get prayer requestors from database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();

            return prayerRequests;
        }

        /// <summary>
        /// Returns every request not tied to a class or notification, active or closed. Only rows
        /// whose approval_status is 'Moved' are left out, so 'Pending' and 'Rejected' rows appear.
        /// </summary>
        public List<PrayerRequest> GetAllPrayerRequests()
        {
            List<PrayerRequest> prayerRequests = new List<PrayerRequest>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return prayerRequests;
            }

            try
            {
                // A NULL approval_status passes the condition, because the IS NULL branch is
                // checked before the comparison.
                string sql = @"SELECT id, submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, date_submitted, date_updated, include_in_powerpoint, staff_only, answered, active FROM prayer_requests WHERE (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0) AND (approval_status IS NULL OR approval_status <> 'Moved');";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    PrayerRequest prayerRequest = new PrayerRequest();

                    if (!reader.IsDBNull(0))
                    {
                        prayerRequest.Id = reader.GetInt32(0);
                    }

                    if (!reader.IsDBNull(1))
                    {
                        prayerRequest.FirstName = reader.GetString(1);
                    }

                    if (!reader.IsDBNull(2))
                    {
                        prayerRequest.LastName = reader.GetString(2);
                    }

                    if (!reader.IsDBNull(3))
                    {
                        prayerRequest.Email = reader.GetString(3);
                    }

                    if (!reader.IsDBNull(4))
                    {
                        prayerRequest.Phone = reader.GetString(4);
                    }

                    if (!reader.IsDBNull(5))
                    {
                        prayerRequest.SummarizedPrayerRequest = reader.GetString(5);
                    }

                    if (!reader.IsDBNull(6))
                    {
                        prayerRequest.FullPrayerRequest = reader.GetString(6);
                    }

                    if (!reader.IsDBNull(7))
                    {
                        prayerRequest.DateSubmitted = reader.GetDateTime(7);
                    }

                    if (!reader.IsDBNull(8))
                    {
                        prayerRequest.DateUpdated = reader.GetDateTime(8);
                    }

                    if (!reader.IsDBNull(9))
                    {
                        prayerRequest.IncludeInPowerPoint = ReadFlag(reader, 9);
                    }

                    if (!reader.IsDBNull(10))
                    {
                        prayerRequest.StaffOnly = ReadFlag(reader, 10);
                    }

                    if (!reader.IsDBNull(11))
                    {
                        prayerRequest.Answered = ReadFlag(reader, 11);
                    }

                    if (!reader.IsDBNull(12))
                    {
                        prayerRequest.Active = ReadFlag(reader, 12);
                    }

                    prayerRequests.Add(prayerRequest);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                ReportPrayerQuery("Get all prayer requests from database Error", ex);
            }

            DisconnectFromMySqlDatabase();

            return prayerRequests;
        }
        
        /// <summary>
        /// Returns the summary text of every row in the table, with no filter at all.
        /// </summary>
        public List<string> GetAllPrayerRequestSummaries()
        {
            List<string> prayerRequests = new List<string>();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return prayerRequests;
            }

            try
            {
                string sql = @"SELECT summarized_prayer_request FROM prayer_requests;";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // A NULL summary is read as an empty string, so the list holds one entry per
                    // row in table order.
                    prayerRequests.Add(reader.IsDBNull(0) ? string.Empty : reader.GetString(0));
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Get all prayer requests summaries from database Error", ex);
                OwnedDialog.ShowMessage("Get all prayer requests summaries from database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();

            return prayerRequests;
        }
        
        /// <summary>
        /// Returns summaries for rows with active=1 only.
        /// </summary>
        public List<string> GetActivePrayerRequestsSummaries()
        {
            List<string> prayerRequests = new List<string>();
            CreatePrayerRequestsTable();

            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return prayerRequests;
            }

            try
            {
                // This query has no class_id, notification_id or approval_status condition, so it
                // can include rows that GetActivePrayerRequests leaves out.
                string sql = @"SELECT summarized_prayer_request FROM prayer_requests WHERE active = 1;";
                MySqlCommand command = new MySqlCommand(sql, MelronorConnection);
                MySqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // As in the all-summaries reader, a NULL summary becomes an empty entry,
                    // keeping one entry per row.
                    prayerRequests.Add(reader.IsDBNull(0) ? string.Empty : reader.GetString(0));
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("Get active prayer requests summaries from database Error", ex);
                OwnedDialog.ShowMessage("Get active prayer requests summaries from database Error: " + ex.Message);
            }

            DisconnectFromMySqlDatabase();

            return prayerRequests;
        }

        /// <summary>
        /// Treats the various ways MySQL and .NET expose boolean columns as one flag value.
        /// </summary>
        /// <remarks>
        /// The prayer_requests flag columns are TINYINT(1), but this method also tolerates a real
        /// bool and any other numeric or numeric text (Convert.ToInt64) the same way - nonzero
        /// means set. DBNull or an unreadable value means the flag is off.
        /// </remarks>
        private static bool ReadFlag(MySqlDataReader reader, int ordinal)
        {
            // A closed or null reader yields false instead of throwing.
            if (reader == null || reader.IsClosed || reader.IsDBNull(ordinal))
            {
                return false;
            }

            object value = reader.GetValue(ordinal);
            // MySqlConnector can return a TINYINT(1) column as a bool, and that value is used as
            // it is.
            if (value is bool flag)
            {
                return flag;
            }

            try
            {
                // Numeric values are compared with zero: sbyte 1 gives 1, which is true; 0 gives
                // false; 2 gives true. A numeric string such as "0" is parsed with the invariant
                // culture, which gives false.
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                // Odd-valued columns read as "off" rather than failing the whole query
                return false;
            }
        }

        /// <summary>
        /// Used from catch blocks, so neither step may throw. Each step swallows its own failure.
        /// </summary>
        private static void ReportPrayerQuery(string message, Exception ex)
        {
            // Logs the failure, and shows a dialog only when a Windows Forms context is available.
            try
            {
                // If the log write fails, the dialog step is still attempted.
                SimpleFileLogger.LogWarning(message, ex);
            }
            catch (Exception)
            {
            }

            // Without a Windows Forms synchronization context, as on a background thread, no
            // dialog is shown and the failure is only logged.
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                return;
            }

            try
            {
                // A null exception adds only a trailing space to the message.
                OwnedDialog.ShowMessage(message + " " + (ex == null ? string.Empty : ex.Message));
            }
            catch (Exception)
            {
            }
        }

        // The canonical create statement for the prayer_requests table. Kept as one
        // literal so all callers create the same shape.
        private static string PrayerRequestsCreateSql()
        {
            // The statement is built with CRLF line breaks between columns. It does not define
            // class_id, notification_id, approver_kind, class_private, approved_by_person_id or
            // source_request_id. Those come only from EnsurePrayerRequestColumns, so table
            // creation and the column pass must both run before the filtering queries.
            return "CREATE TABLE IF NOT EXISTS prayer_requests (" +
                "\r\n                id INT AUTO_INCREMENT PRIMARY KEY," +
                "\r\n                person_id INT NULL," +
                "\r\n                submitter_firstname VARCHAR(255) NULL," +
                "\r\n                submitter_lastname VARCHAR(255) NULL," +
                "\r\n                email VARCHAR(255) NULL," +
                "\r\n                phone VARCHAR(255) NULL," +
                "\r\n                summarized_prayer_request VARCHAR(255) NULL," +
                "\r\n                prayer_request TEXT NULL," +
                "\r\n                date_submitted DATETIME NULL," +
                "\r\n                date_updated DATETIME NULL," +
                "\r\n                include_in_powerpoint TINYINT(1) NULL DEFAULT 0," +
                "\r\n                staff_only TINYINT(1) NULL DEFAULT 0," +
                "\r\n                answered TINYINT(1) NULL DEFAULT 0," +
                "\r\n                active TINYINT(1) NULL DEFAULT 1," +
                "\r\n                approval_status VARCHAR(20) NOT NULL DEFAULT 'Approved'," +
                "\r\n                arrival_notice_sent TINYINT(1) NOT NULL DEFAULT 1)";
        }

        /// <summary>
        /// Creates the prayer_requests table, then ensures every column the queries
        /// reference exists.
        /// </summary>
        public void CreatePrayerRequestsTable()
        {
            // If no connection can be opened, neither the table nor the columns are touched, and
            // nothing is reported.
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (var command = new MySqlCommand(PrayerRequestsCreateSql(), MelronorConnection))
                {
                    // The CREATE command is handed to TryEnsureTable and disposed when the block
                    // ends.
                    TryEnsureTable(command);
                }
                // Columns are added after the table step, because on a fresh database the table
                // must exist before ALTER-style additions can apply.
                EnsurePrayerRequestColumns();
            }
            catch (Exception ex)
            {
                // Logged only; background setup pops no dialog.
                SimpleFileLogger.LogError("Create prayer requests table in database Error", ex);
            }

            // The catch handles every exception, so the shared connection is always closed again
            // before the query methods reconnect.
            DisconnectFromMySqlDatabase();
        }

        /// <summary>
        /// Creates the prayer_requests table if it does not exist and adds any missing columns,
        /// using the already-open connection.
        /// </summary>
        public void EnsurePrayerRequestsSchema()
        {
            // This variant expects the caller to have opened the shared connection and leaves it
            // open. If the connection is null it does nothing.
            if (MelronorConnection == null)
            {
                return;
            }

            using (var command = new MySqlCommand(PrayerRequestsCreateSql(), MelronorConnection))
            {
                TryEnsureTable(command);
            }
            // There is no try here, so any exception from this column pass reaches the caller.
            EnsurePrayerRequestColumns();
        }

        /// <summary>
        /// Ensures the prayer_requests table has all columns the app's queries and INSERT
        /// statements rely on.
        /// </summary>
        public void EnsurePrayerRequestColumns()
        {
            // Returns without doing anything when the shared connection is null. The method does
            // not open one itself.
            if (MelronorConnection == null)
            {
                return;
            }

            // Each call passes the table name, the column name and the full column definition to
            // TryAddColumn. The first fifteen definitions match the create statement, so an
            // existing table ends with the same columns as a new one.
            TryAddColumn(MelronorConnection, "prayer_requests", "person_id", "INT NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "submitter_firstname", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "submitter_lastname", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "email", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "phone", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "summarized_prayer_request", "VARCHAR(255) NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "prayer_request", "TEXT NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "date_submitted", "DATETIME NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "date_updated", "DATETIME NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "include_in_powerpoint", "TINYINT(1) NULL DEFAULT 0");
            TryAddColumn(MelronorConnection, "prayer_requests", "staff_only", "TINYINT(1) NULL DEFAULT 0");
            TryAddColumn(MelronorConnection, "prayer_requests", "answered", "TINYINT(1) NULL DEFAULT 0");
            TryAddColumn(MelronorConnection, "prayer_requests", "active", "TINYINT(1) NULL DEFAULT 1");
            TryAddColumn(MelronorConnection, "prayer_requests", "approval_status", "VARCHAR(20) NOT NULL DEFAULT 'Approved'");
            TryAddColumn(MelronorConnection, "prayer_requests", "arrival_notice_sent", "TINYINT(1) NOT NULL DEFAULT 1");
            // From here down, the columns exist only through this pass. The list queries filter on
            // class_id, notification_id and class_private.
            TryAddColumn(MelronorConnection, "prayer_requests", "class_id", "INT NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "notification_id", "INT NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "approver_kind", "VARCHAR(20) NOT NULL DEFAULT 'Church'");
            TryAddColumn(MelronorConnection, "prayer_requests", "class_private", "TINYINT(1) NOT NULL DEFAULT 0");
            TryAddColumn(MelronorConnection, "prayer_requests", "approved_by_person_id", "INT NULL");
            TryAddColumn(MelronorConnection, "prayer_requests", "source_request_id", "INT NULL");
        }

        /// <summary>Creates the prayer_list_people table once per instance.</summary>
        public void EnsurePrayerRequestsPeopleTable()
        {
            // The ready flag is per instance and is set only after the CREATE succeeds. A failed
            // attempt leaves it false, so the next call tries again.
            if (_prayerPeopleTableReady) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // The unique key on (scope, owner_id, person_id) allows at most one row per person
                // for each scope and owner pair. The INSERT IGNORE in AddPrayerRequestsPerson
                // relies on this key.
                using (var command = new MySqlCommand(@"CREATE TABLE IF NOT EXISTS prayer_list_people (
                        id INT AUTO_INCREMENT PRIMARY KEY,
                        scope VARCHAR(10) NOT NULL,
                        owner_id INT NOT NULL DEFAULT 0,
                        person_id INT NOT NULL,
                        added_at DATETIME DEFAULT CURRENT_TIMESTAMP,
                        UNIQUE KEY ux_prayer_list_people (scope, owner_id, person_id)
                    )", MelronorConnection))
                {
                    command.ExecuteNonQuery();
                    // The flag is set only after ExecuteNonQuery returns without error.
                    _prayerPeopleTableReady = true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Prayer Requests people table could not be created.", ex);
            }
            finally
            {
                // The connection is closed in finally, so callers must reconnect after this method
                // returns.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the people linked to one scope and owner, sorted by last name and then first
        /// name. NULL names or emails become empty strings.
        /// </summary>
        public List<PrayerRequestsPerson> ListPrayerRequestsPeople(string scope, int ownerId)
        {
            var people = new List<PrayerRequestsPerson>();
            // The ensure step disconnects when it finishes, which is why the connection is opened
            // again on the next line.
            EnsurePrayerRequestsPeopleTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return people;
            try
            {
                // The INNER JOIN drops any link whose person_id has no matching people row, so the
                // list can be shorter than the link count for that scope and owner.
                using (var command = new MySqlCommand(@"SELECT p.PersonId, p.FirstName, p.LastName, p.Email
                      FROM prayer_list_people x
                      INNER JOIN people p ON p.PersonId = x.person_id
                      WHERE x.scope = @scope AND x.owner_id = @owner
                      ORDER BY p.LastName, p.FirstName", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@scope", scope);
                    command.Parameters.AddWithValue("@owner", ownerId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                        {
                            people.Add(new PrayerRequestsPerson
                            {
                                PersonId = reader.GetInt32("PersonId"),
                                FirstName = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
                                LastName = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
                                Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? string.Empty : reader.GetString("Email")
                            });
                        }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Prayer Requests people could not be read.", ex);
                // On any error the list is cleared, so the caller gets no rows at all rather than
                // a partial set.
                people.Clear();
            }
            finally { DisconnectFromMySqlDatabase(); }
            return people;
        }

        public bool AddPrayerRequestsPerson(string scope, int ownerId, int personId)
        {
            // If the same triple is already present, the unique key makes INSERT IGNORE skip the
            // row, and the method still returns true.
            return ChangePrayerRequestsPerson("INSERT IGNORE INTO prayer_list_people (scope, owner_id, person_id) VALUES (@scope, @owner, @person)", scope, ownerId, personId);
        }

        public bool RemovePrayerRequestsPerson(string scope, int ownerId, int personId)
        {
            // Deleting a link that does not exist affects no rows but still returns true.
            return ChangePrayerRequestsPerson("DELETE FROM prayer_list_people WHERE scope = @scope AND owner_id = @owner AND person_id = @person", scope, ownerId, personId);
        }

        /// <summary>Returns whether a person is linked to the prayer list under the chosen scope label and owner.</summary>
        public bool IsPrayerRequestsPerson(string scope, int ownerId, int personId)
        {
            // Ids of zero or less return false without touching the database.
            if (personId <= 0) return false;
            EnsurePrayerRequestsPeopleTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // The check runs while this method's connection is open. The finally block then
                // closes it.
                return PrayerPersonOnOpenConnection(scope, ownerId, personId);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A Prayer Requests person could not be checked.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>Checks the table on the already-open connection.</summary>
        private bool PrayerPersonOnOpenConnection(string scope, int ownerId, int personId)
        {
            // If the people table could not be created, the ready flag is false and the method
            // returns false instead of querying a missing table.
            if (personId <= 0 || MelronorConnection == null || !_prayerPeopleTableReady) return false;
            using (var command = new MySqlCommand("SELECT COUNT(*) FROM prayer_list_people WHERE scope = @scope AND owner_id = @owner AND person_id = @person", MelronorConnection))
            {
                command.Parameters.AddWithValue("@scope", scope);
                command.Parameters.AddWithValue("@owner", ownerId);
                command.Parameters.AddWithValue("@person", personId);
                // COUNT(*) comes back as a 64-bit value, and Convert.ToInt32 narrows it for the
                // comparison. Any count above zero means the person is linked.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Shared by add and remove: a valid id, then table creation, then connect, then run the
        /// statement with the three parameters. It returns false if the id is not positive, the
        /// connection fails or the statement throws.
        /// </summary>
        private bool ChangePrayerRequestsPerson(string sql, string scope, int ownerId, int personId)
        {
            if (personId <= 0) return false;
            EnsurePrayerRequestsPeopleTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (var command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@scope", scope);
                    command.Parameters.AddWithValue("@owner", ownerId);
                    command.Parameters.AddWithValue("@person", personId);
                    command.ExecuteNonQuery();
                    // True means the statement ran without error. It does not mean a row was
                    // inserted or deleted.
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A Prayer Requests person could not be saved.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }
    }

}
