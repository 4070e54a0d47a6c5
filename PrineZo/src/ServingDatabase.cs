/*
 * Keeps a serving roster in three MySQL tables: named roles, dated slots for a role (optionally
 * tied to a church event), and person assignments to slots with a Pending, Accepted or Declined
 * response. Every public method calls CreateServingTables first, then opens the shared
 * PrineZoDatabase connection and closes it in finally. Failures are logged and never rethrown:
 * callers get 0, false, or whatever list was built before the error. Lists that name people skip
 * anyone PersonStatus reports as inactive against the deceased id set. RemindersForUpcoming joins
 * all three tables with people and notification registrations to build ready-made reminder texts.
 */
using System.Data;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Roster-style serving schedule: roles, dated slots, assignments.
/// </summary>
public class ServingDatabase
{
   private static ServingDatabase? _instance;
   /// <summary>
   /// The instance is created on the first access to Instance.
   /// </summary>
   public static ServingDatabase Instance => _instance ??= new ServingDatabase();

   public void CreateServingTables()
   {
      // The people, church event and notification tables are created first because serving_slots
      // and serving_assignments have foreign keys to people and church_events, and the reminder
      // query reads the notification registration tables.
      PeopleDatabase.Instance.CreatePeopleTable();
      EventsDatabase.Instance.CreateChurchEventsTable();
      NotificationsDatabase.Instance.CreateNotificationTables();

      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return;
      }

      try
      {
         // role_name is unique, which lets AddRole insert or reuse a role by name.
         using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS serving_roles (
                        role_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        role_name VARCHAR(100) NOT NULL,
                        UNIQUE KEY uk_serving_role (role_name)
                    )", PrineZoDatabase.MelronorConnection))
         {
            PrineZoDatabase.TryEnsureTable(command);
         }

         // Times are free text. Deleting an event sets event_id to NULL and keeps the slot, while
         // deleting a role removes its slots and, through the next table, their assignments.
         using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS serving_slots (
                        slot_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        role_id INT NOT NULL,
                        event_id INT NULL,
                        serve_date DATE NOT NULL,
                        start_time VARCHAR(20) NULL,
                        end_time VARCHAR(20) NULL,
                        notes VARCHAR(255) NULL,
                        FOREIGN KEY (role_id) REFERENCES serving_roles(role_id) ON DELETE CASCADE,
                        FOREIGN KEY (event_id) REFERENCES church_events(event_id) ON DELETE SET NULL
                    )", PrineZoDatabase.MelronorConnection))
         {
            PrineZoDatabase.TryEnsureTable(command);
         }

         // The (slot_id, person_id) key allows a person once per slot; new rows start as Pending,
         // and updated_at changes on every row update.
         using (MySqlCommand command = new MySqlCommand(@"
                    CREATE TABLE IF NOT EXISTS serving_assignments (
                        assignment_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        slot_id INT NOT NULL,
                        person_id INT NOT NULL,
                        response ENUM('Pending','Accepted','Declined') NOT NULL DEFAULT 'Pending',
                        note VARCHAR(500) NULL,
                        updated_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP,
                        UNIQUE KEY uk_serving_person (slot_id, person_id),
                        FOREIGN KEY (slot_id) REFERENCES serving_slots(slot_id) ON DELETE CASCADE,
                        FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE
                    )", PrineZoDatabase.MelronorConnection))
         {
            PrineZoDatabase.TryEnsureTable(command);
         }
      }
      catch (Exception ex)
      {
         // Creation errors are only logged; later queries on a missing table fail and are logged
         // in their own methods.
         SimpleFileLogger.LogError("Failed to create serving tables", ex);
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }
   }

   public int AddRole(string roleName)
   {
      // A null name becomes empty, and surrounding spaces are removed before the checks and the
      // insert.
      roleName = roleName?.Trim() ?? "";
      // The 100-character limit matches the role_name column. A return value of 0 means the role
      // was not added.
      if (roleName.Length == 0 || roleName.Length > 100) return 0;
      CreateServingTables();
      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return 0;
      }

      try
      {
         // The no-op update makes a duplicate name succeed without changing anything, which is why
         // the id is then looked up by name: no row was inserted in that case, so there is no new
         // insert id to read.
         const string query = "INSERT INTO serving_roles (role_name) VALUES (@name) ON DUPLICATE KEY UPDATE role_name = role_name";
         using MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection);
         command.Parameters.AddWithValue("@name", roleName);
         command.ExecuteNonQuery();
         using MySqlCommand idQuery = new MySqlCommand(
            "SELECT role_id FROM serving_roles WHERE role_name = @name", PrineZoDatabase.MelronorConnection);
         idQuery.Parameters.AddWithValue("@name", roleName);
         object? value = idQuery.ExecuteScalar();
         // Returns 0 when the name is not found.
         return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Failed to add serving role", ex);
         return 0;
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }
   }

   public List<ServingRole> ListRoles()
   {
      List<ServingRole> roles = [];
      CreateServingTables();
      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return roles;
      }

      try
      {
         using MySqlCommand command = new MySqlCommand(
            "SELECT role_id, role_name FROM serving_roles ORDER BY role_name", PrineZoDatabase.MelronorConnection);
         using MySqlDataReader reader = command.ExecuteReader();
         while (reader.Read())
         {
            roles.Add(new ServingRole { RoleId = reader.GetInt32(0), RoleName = reader.GetString(1) });
         }
      }
      catch (Exception ex)
      {
         // Roles read before an error stay in the returned list.
         SimpleFileLogger.LogError("Failed to list serving roles", ex);
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }

      return roles;
   }

   public int AddSlot(int roleId, DateTime serveDate, string? startTime, string? endTime, int? eventId)
   {
      // Only the id's sign is checked; an unknown role breaks the foreign key, which is caught and
      // gives 0.
      if (roleId <= 0)
      {
         return 0;
      }

      CreateServingTables();
      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return 0;
      }

      try
      {
         const string query = @"
                    INSERT INTO serving_slots (role_id, event_id, serve_date, start_time, end_time)
                    VALUES (@role, @event, @day, @start, @end)";
         using MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection);
         command.Parameters.AddWithValue("@role", roleId);
         // A missing event id is stored as NULL, which ReadSlot maps back to null.
         command.Parameters.AddWithValue("@event", eventId.HasValue ? eventId.Value : DBNull.Value);
         command.Parameters.AddWithValue("@day", serveDate.Date);
         // Blank times are stored as NULL and others are trimmed; ReadSlot turns NULL back into an
         // empty string.
         command.Parameters.AddWithValue("@start", string.IsNullOrWhiteSpace(startTime) ? DBNull.Value : startTime.Trim());
         command.Parameters.AddWithValue("@end", string.IsNullOrWhiteSpace(endTime) ? DBNull.Value : endTime.Trim());
         command.ExecuteNonQuery();
         // LastInsertedId is a long holding the new slot_id; it is cast to int for callers.
         return (int)command.LastInsertedId;
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Failed to add serving slot", ex);
         return 0;
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }
   }

   public List<ServingSlot> ListUpcomingSlots()
   {
      List<ServingSlot> slots = [];
      CreateServingTables();
      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return slots;
      }

      try
      {
         // CURDATE is the server's date, so slots for today are included. The LEFT JOIN keeps
         // slots that have no event, and start_time, being text, sorts by its characters.
         const string query = @"
                    SELECT s.slot_id, s.role_id, r.role_name, s.serve_date, s.start_time, s.end_time, s.event_id, e.event_name
                    FROM serving_slots s
                    JOIN serving_roles r ON r.role_id = s.role_id
                    LEFT JOIN church_events e ON e.event_id = s.event_id
                    WHERE s.serve_date >= CURDATE()
                    ORDER BY s.serve_date, s.start_time, r.role_name";
         using MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection);
         using MySqlDataReader reader = command.ExecuteReader();
         while (reader.Read())
         {
            slots.Add(ReadSlot(reader));
         }
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Failed to list serving slots", ex);
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }

      return slots;
   }

   public bool AssignPerson(int slotId, int personId)
   {
      // Non-positive ids return false without touching the database.
      if (slotId <= 0 || personId <= 0)
      {
         return false;
      }

      CreateServingTables();
      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return false;
      }

      try
      {
         // Assigning someone already on the slot changes nothing: their existing response and note
         // are kept rather than reset to Pending, and the method still returns true.
         const string query = @"
                    INSERT INTO serving_assignments (slot_id, person_id, response)
                    VALUES (@slot, @person, 'Pending')
                    ON DUPLICATE KEY UPDATE person_id = person_id";
         using MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection);
         command.Parameters.AddWithValue("@slot", slotId);
         command.Parameters.AddWithValue("@person", personId);
         command.ExecuteNonQuery();
         return true;
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Failed to assign a server", ex);
         return false;
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }
   }

   public List<ServingAssignment> ListAssignments(int slotId)
   {
      List<ServingAssignment> assignments = [];
      CreateServingTables();
      HashSet<int> deceasedIds = PeopleDatabase.Instance.ListDeceasedPersonIds();

      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return assignments;
      }

      try
      {
         // The response = 'Declined' DESC term lists declined people first, then everyone by last
         // and first name. The inner join leaves out assignments whose person row is missing.
         const string query = @"
                    SELECT a.assignment_id, a.person_id,
                           TRIM(CONCAT(IFNULL(p.FirstName, ''), ' ', IFNULL(p.LastName, ''))),
                           a.response, a.note
                    FROM serving_assignments a
                    JOIN people p ON p.PersonId = a.person_id
                    WHERE a.slot_id = @slot
                    ORDER BY a.response = 'Declined' DESC, p.LastName, p.FirstName";
         using MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection);
         command.Parameters.AddWithValue("@slot", slotId);
         using MySqlDataReader reader = command.ExecuteReader();
         while (reader.Read())
         {
            int personId = reader.GetInt32(1);
            if (!PersonStatus.IsActive(personId, deceasedIds))
            {
               continue;
            }

            assignments.Add(new ServingAssignment
            {
               AssignmentId = reader.GetInt32(0),
               PersonId = personId,
               PersonName = reader.IsDBNull(2) ? "Person" : reader.GetString(2),
               Response = reader.IsDBNull(3) ? "Pending" : reader.GetString(3),
               Note = reader.IsDBNull(4) ? "" : reader.GetString(4)
            });
         }
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Failed to list serving assignments", ex);
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }

      return assignments;
   }

   /// <summary>Email/SMS reminders for upcoming assigned slots (pending or accepted).</summary>
   public List<ServingReminder> RemindersForUpcoming()
   {
      List<ServingReminder> reminders = [];
      CreateServingTables();
      HashSet<int> deceasedIds = PeopleDatabase.Instance.ListDeceasedPersonIds();

      if (!PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
      {
         return reminders;
      }

      try
      {
         // Declined assignments and past slots are left out. Each assignment gives one row, so a
         // person with two upcoming slots gets two reminders. The EXISTS columns give 0 or 1 for
         // whether the person has an email or SMS registration.
         const string query = @"
                    SELECT TRIM(CONCAT(IFNULL(p.FirstName, ''), ' ', IFNULL(p.LastName, ''))),
                           IFNULL(p.Email, ''), IFNULL(p.CellPhone, ''),
                           r.role_name, s.serve_date, IFNULL(s.start_time, ''),
                           EXISTS(SELECT 1 FROM NotificationEmailRegistrations e WHERE e.PersonId = p.PersonId) AS EmailOptIn,
                           EXISTS(SELECT 1 FROM NotificationSmsRegistrations m WHERE m.PersonId = p.PersonId) AS SmsOptIn,
                           p.PersonId
                    FROM serving_assignments a
                    JOIN serving_slots s ON s.slot_id = a.slot_id
                    JOIN serving_roles r ON r.role_id = s.role_id
                    JOIN people p ON p.PersonId = a.person_id
                    WHERE s.serve_date >= CURDATE() AND a.response <> 'Declined'";
         using MySqlCommand command = new MySqlCommand(query, PrineZoDatabase.MelronorConnection);
         using MySqlDataReader reader = command.ExecuteReader();
         while (reader.Read())
         {
            // Column 8 is PersonId; a NULL is passed on as 0 to PersonStatus.IsActive.
            int personId = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
            if (!PersonStatus.IsActive(personId, deceasedIds))
            {
               continue;
            }

            string name = reader.IsDBNull(0) ? "Member" : reader.GetString(0);
            string role = reader.IsDBNull(3) ? "serve" : reader.GetString(3);
            string dayText = reader.IsDBNull(4)
               ? ""
               : reader.GetDateTime(4).ToString("MMMM d");
            string start = reader.IsDBNull(5) ? "" : reader.GetString(5).Trim();
            // A start time of "9:00" gives the day text followed by " at 9:00"; with a blank
            // start, only the day text is used.
            string when = start.Length == 0 ? dayText : dayText + " at " + start;
            reminders.Add(new ServingReminder
            {
               Name = name,
               Email = reader.IsDBNull(1) ? "" : reader.GetString(1),
               CellPhone = reader.IsDBNull(2) ? "" : reader.GetString(2),
               EmailOptIn = !reader.IsDBNull(6) && Convert.ToInt32(reader.GetValue(6)) != 0,
               SmsOptIn = !reader.IsDBNull(7) && Convert.ToInt32(reader.GetValue(7)) != 0,
               Message = $"You are scheduled to serve as {role} on {when}. Accept or decline on the church member page."
            });
         }
      }
      catch (Exception ex)
      {
         SimpleFileLogger.LogError("Failed to build serving reminders", ex);
      }
      finally
      {
         PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
      }

      return reminders;
   }

   private static ServingSlot ReadSlot(MySqlDataReader reader)
   {
      // Column positions follow the SELECT in ListUpcomingSlots, so changing that column list
      // means changing these indexes. ServeDate needs no NULL check because serve_date is NOT
      // NULL.
      return new ServingSlot
      {
         SlotId = reader.GetInt32(0),
         RoleId = reader.GetInt32(1),
         RoleName = reader.IsDBNull(2) ? "" : reader.GetString(2),
         ServeDate = reader.GetDateTime(3),
         StartTime = reader.IsDBNull(4) ? "" : reader.GetString(4),
         EndTime = reader.IsDBNull(5) ? "" : reader.GetString(5),
         EventId = reader.IsDBNull(6) ? null : reader.GetInt32(6),
         EventName = reader.IsDBNull(7) ? "" : reader.GetString(7)
      };
   }

   public struct ServingRole
   {
      public int RoleId { get; set; }
      public string RoleName { get; set; }
      /// <summary>
      /// Returns an empty string when RoleName was never set, as in a default struct.
      /// </summary>
      public override string ToString() => RoleName ?? "";
   }

   public struct ServingSlot
   {
      public int SlotId { get; set; }
      public int RoleId { get; set; }
      public string RoleName { get; set; }
      public DateTime ServeDate { get; set; }
      public string StartTime { get; set; }
      public string EndTime { get; set; }
      public int? EventId { get; set; }
      public string EventName { get; set; }

      public override string ToString()
      {
         string day = ServeDate.ToString("yyyy-MM-dd");
         if (!string.IsNullOrWhiteSpace(StartTime)) day += " " + StartTime.Trim();
         string eventPart = string.IsNullOrWhiteSpace(EventName) ? "" : " — " + EventName;
         // Produces the yyyy-MM-dd date, the trimmed start time if any, two spaces, the role name,
         // and " — " plus the event name when there is one.
         return day + "  " + RoleName + eventPart;
      }
   }

   public struct ServingAssignment
   {
      public int AssignmentId { get; set; }
      public int PersonId { get; set; }
      public string PersonName { get; set; }
      public string Response { get; set; }
      public string Note { get; set; }
      public override string ToString()
      {
         string notePart = string.IsNullOrWhiteSpace(Note) ? "" : " — " + Note.Trim();
         // Produces the person's name, a colon, the response, and the trimmed note after " — "
         // when there is one.
         return PersonName + ": " + Response + notePart;
      }
   }

   /// <summary>
   /// One reminder from RemindersForUpcoming: the contact details, both opt-in flags and the
   /// finished message text.
   /// </summary>
   public struct ServingReminder
   {
      public string Name { get; set; }
      public string Email { get; set; }
      public string CellPhone { get; set; }
      public bool EmailOptIn { get; set; }
      public bool SmsOptIn { get; set; }
      public string Message { get; set; }
   }
}
