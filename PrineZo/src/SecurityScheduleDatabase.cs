/*
 * Saves and reads, in the security_week_servers table, the people assigned to security for each
 * service date, each with a sort order and an optional post. Each public method first runs
 * CreateSecurityScheduleTable, which opens and closes the inherited connection on its own, then
 * opens the connection again for its own work and closes it in finally. Reads cover one calendar
 * month and drop anyone PersonStatus reports as inactive against the deceased id set. A save
 * replaces a whole date's list inside one transaction. Read and save errors are logged and shown
 * in a message box.
 */
using System.Data;
using System.Windows.Forms;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Saved security servers by Sunday service day (week).
/// </summary>
public class SecurityScheduleDatabase : PrineZoDatabase
{
   /// <summary>
   /// Created when the class is first used; callers reach it through Instance.
   /// </summary>
   private static readonly SecurityScheduleDatabase _instance = new();
   public static SecurityScheduleDatabase Instance => _instance;

   public void CreateSecurityScheduleTable()
   {
      // When no connection can be made, the method returns quietly and does not try to create the
      // table.
      if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return;
      }

      try
      {
         // The primary key (service_date, person_id) allows each person once per date, and the
         // cascade removes a person's rows when their people row is deleted.
         string createTableQuery = @"
                    CREATE TABLE IF NOT EXISTS security_week_servers (
                        service_date DATE NOT NULL,
                        person_id INT NOT NULL,
                        sort_order INT NOT NULL,
                        post VARCHAR(40) NULL,
                        PRIMARY KEY (service_date, person_id),
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    );";
         using MySqlCommand command = new MySqlCommand(createTableQuery, MelronorConnection);
         TryEnsureTable(command);

         // Existing tables predate the post column.
         TryAddColumn(MelronorConnection, "security_week_servers", "post", "VARCHAR(40) NULL");
      }
      catch (Exception ex)
      {
         // Errors here are only logged, so the caller carries on and its own query reports any
         // failure.
         SimpleFileLogger.LogError("Error creating security_week_servers table", ex);
      }
      finally
      {
         DisconnectFromMySqlDatabase();
      }
   }

   /// <returns>Rows ordered by service day (Sunday) then sort order; null on error.</returns>
   public List<SecurityWeekServer>? GetServersForMonth(int year, int month)
   {
      List<SecurityWeekServer> results = [];
      // An invalid month returns an empty list rather than null, so null keeps meaning a
      // connection or query failure.
      if (month < 1 || month > 12)
      {
         return results;
      }

      CreateSecurityScheduleTable();

      HashSet<int> deceasedIds = PeopleDatabase.Instance.ListDeceasedPersonIds();

      if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return null;
      }

      try
      {
         // The range is half-open and AddMonths rolls over the year, so month 12 runs up to, but
         // not including, the first day of month 1 of year+1. A year outside DateTime's range
         // throws here and ends up in the catch.
         DateTime start = new DateTime(year, month, 1);
         DateTime nextStart = start.AddMonths(1);
         string query = @"
                    SELECT n.service_date, n.person_id, n.sort_order, n.post,
                           p.FirstName, p.LastName, p.PreferredName
                    FROM security_week_servers n
                    INNER JOIN people p ON p.PersonId = n.person_id
                    WHERE n.service_date >= @start AND n.service_date < @next
                    ORDER BY n.service_date, n.sort_order, p.LastName, p.FirstName;";
         using MySqlCommand command = new MySqlCommand(query, MelronorConnection);
         command.Parameters.AddWithValue("@start", start);
         command.Parameters.AddWithValue("@next", nextStart);
         using MySqlDataReader reader = command.ExecuteReader();
         while (reader.Read())
         {
            int personId = reader.GetInt32("person_id");
            // Rows for inactive people are skipped but keep the SQL order of the rest.
            if (!PersonStatus.IsActive(personId, deceasedIds))
            {
               continue;
            }

            results.Add(new SecurityWeekServer
            {
               ServiceDate = reader.GetDateTime("service_date").Date,
               PersonId = personId,
               SortOrder = reader.GetInt32("sort_order"),
               Post = ReadPost(reader),
               Name = FormatServerName(reader)
            });
         }
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Error reading the security schedule", ex);
         OwnedDialog.ShowMessage(
            $"Error reading the security schedule: {ex.Message}",
            "Database Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
         // The error has already been logged and shown, so callers only need to check for null.
         return null;
      }
      finally
      {
         DisconnectFromMySqlDatabase();
      }

      return results;
   }

   /// <summary>
   /// Replaces all servers for one Sunday.
   /// </summary>
   public void SetServersForDate(DateTime serviceDate, IReadOnlyList<SecurityAssignment>? assignments)
   {
      // Without edit access the call returns silently and nothing is written.
      if (!TeamsEditAccess.CanEdit())
      {
         return;
      }

      CreateSecurityScheduleTable();

      if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return;
      }

      try
      {
         using MySqlTransaction transaction = MelronorConnection.BeginTransaction();
         // Deleting the date's rows first turns the call into a full replace, so a null or empty
         // list clears the date.
         using (MySqlCommand delCommand = new MySqlCommand(
                   "DELETE FROM security_week_servers WHERE service_date = @serviceDate;",
                   MelronorConnection, transaction))
         {
            delCommand.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
            delCommand.ExecuteNonQuery();
         }

         if (assignments != null)
         {
            // order counts only rows actually inserted: input ids 5, 0, 5, 7 store 5 with order 1
            // and 7 with order 2.
            int order = 1;
            HashSet<int> assignedIds = [];
            foreach (SecurityAssignment assignment in assignments)
            {
               // A repeated id would break the (service_date, person_id) key and abort the whole
               // transaction, so repeats are skipped, like null entries and ids of zero or below.
               if (assignment == null || assignment.PersonId <= 0 || !assignedIds.Add(assignment.PersonId))
               {
                  continue;
               }

               using MySqlCommand command = new MySqlCommand(@"
                                INSERT INTO security_week_servers (service_date, person_id, sort_order, post)
                                VALUES (@serviceDate, @personId, @sortOrder, @post);",
                    MelronorConnection, transaction);
               command.Parameters.AddWithValue("@serviceDate", serviceDate.Date);
               command.Parameters.AddWithValue("@personId", assignment.PersonId);
               command.Parameters.AddWithValue("@sortOrder", order);
               string post = SecurityPosts.Normalize(assignment.Post);
               // A post that normalizes to empty is stored as NULL, and ReadPost turns NULL back
               // into an empty string.
               command.Parameters.AddWithValue("@post", post.Length == 0 ? (object)DBNull.Value : post);
               command.ExecuteNonQuery();
               order++;
            }
         }

         // If an exception is raised before this line, the transaction is never committed, so
         // neither the delete nor the inserts are kept.
         transaction.Commit();
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Error saving the security schedule", ex);
         OwnedDialog.ShowMessage(
            $"Error saving the security schedule: {ex.Message}",
            "Database Error",
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
      }
      finally
      {
         DisconnectFromMySqlDatabase();
      }
   }

   private static string FormatServerName(MySqlDataReader reader)
   {
      string preferred = reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName");
      string first = reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName");
      string last = reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName");
      // A non-blank preferred name takes the place of the first name, and Trim removes the space
      // left by a missing part: a first name "A" with no last name gives "A".
      string given = string.IsNullOrWhiteSpace(preferred) ? first : preferred;
      return $"{given} {last}".Trim();
   }

   private static string ReadPost(MySqlDataReader reader)
   {
      // Posts read back go through the same SecurityPosts.Normalize used when saving.
      int ordinal = reader.GetOrdinal("post");
      if (reader.IsDBNull(ordinal))
      {
         return string.Empty;
      }

      return SecurityPosts.Normalize(reader.GetString(ordinal));
   }

   /// <summary>
   /// One row returned by GetServersForMonth; Name is already formatted and ServiceDate has no time
   /// part.
   /// </summary>
   public sealed class SecurityWeekServer
   {
      public DateTime ServiceDate { get; set; }
      public int PersonId { get; set; }
      public int SortOrder { get; set; }
      public string Post { get; set; } = string.Empty;
      public string Name { get; set; } = string.Empty;
   }

   /// <summary>
   /// Input to SetServersForDate, where list position sets sort_order.
   /// </summary>
   public sealed class SecurityAssignment
   {
      public int PersonId { get; set; }
      public string Post { get; set; } = string.Empty;
   }
}
