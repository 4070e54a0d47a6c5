/*
 * Stores and reads Sunday School scheduling and attendance data in MySQL through the shared
 * MelronorConnection. It covers a single-row school-year cutoff and church class schedule keyed by
 * settings_id 1, per-class meeting lists, session visitors, guest people records, and range,
 * absentee and not-enrolled reports. Most public methods follow one shape: check their arguments,
 * call a table-creation helper, open the connection with ConnectToMySqlDatabase, run parameterized
 * commands, and call DisconnectFromMySqlDatabase in a finally block once connected. Exceptions are
 * logged with SimpleFileLogger and turned into false, 0, null or an empty or partial list; the
 * visitor, guest and report methods also show an error dialog. Where several readers run in turn
 * on the one connection, CloseActiveReader is called before the later commands.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo
{

    public partial class PrineZoDatabase
	{
		/// <summary>
		/// Writes the school-year cutoff month and day into the single settings row (settings_id 1)
		/// of sunday_school_grade_settings. ON DUPLICATE KEY UPDATE inserts the row the first time
		/// and updates it afterwards. A date rejected by SchoolYear.IsValid returns false before
		/// any database work. The method also returns false if the connection cannot be opened or
		/// the write throws.
		/// </summary>
		public bool SaveSchoolYearCutoff(int month, int day)
		{
			if (!SchoolYear.IsValid(month, day))
			{
				return false;
			}

			CreateSundaySchoolClassesTable();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return false;
			}

			try
			{
				using var command = new MySqlCommand(
					@"INSERT INTO sunday_school_grade_settings (settings_id, cutoff_month, cutoff_day)
					  VALUES (1, @month, @day)
					  ON DUPLICATE KEY UPDATE cutoff_month = @month, cutoff_day = @day;",
					MelronorConnection);
				command.Parameters.AddWithValue("@month", month);
				command.Parameters.AddWithValue("@day", day);
				command.ExecuteNonQuery();

				return true;
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("The school-year start date could not be saved.", error);
				return false;
			}
			finally
			{
				// Runs on success and failure alike, so every return path after a successful
				// connect releases the connection.
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Creates the two schedule tables if they are missing. sunday_school_class_schedule holds
		/// one optional day/start/end row per settings_id, and sunday_school_class_meetings holds
		/// many meetings per class, ordered by sort_order. Times are kept as minute counts in
		/// SMALLINT columns. The meetings table has a foreign key to sunday_school_classes(id) with
		/// ON DELETE CASCADE, so that table must exist first, and deleting a class removes its
		/// meetings. The method does not open or close the connection itself.
		/// </summary>
		private void EnsureClassScheduleTables()
		{
			using (var one = new MySqlCommand(
				"CREATE TABLE IF NOT EXISTS sunday_school_class_schedule (settings_id INT NOT NULL PRIMARY KEY, " +
				"day_of_week TINYINT NULL, start_minutes SMALLINT NULL, end_minutes SMALLINT NULL)",
				MelronorConnection))
			{
				TryEnsureTable(one);
			}

			using var two = new MySqlCommand(
				"CREATE TABLE IF NOT EXISTS sunday_school_class_meetings (" +
				"meeting_id INT AUTO_INCREMENT PRIMARY KEY, " +
				"class_id INT NOT NULL, " +
				"day_of_week TINYINT NOT NULL, " +
				"start_minutes SMALLINT NOT NULL, " +
				"end_minutes SMALLINT NOT NULL, " +
				"sort_order INT NOT NULL DEFAULT 0, " +
				"KEY idx_ss_class_meetings_class (class_id), " +
				"CONSTRAINT fk_ss_class_meetings_class FOREIGN KEY (class_id) " +
				"REFERENCES sunday_school_classes (id) ON DELETE CASCADE)",
				MelronorConnection);
			TryEnsureTable(two);
		}

		/// <summary>
		/// Reads the church-wide class schedule from the settings_id 1 row. It returns null when
		/// the row is missing, when any of the three columns is NULL (the cleared state that
		/// SaveChurchClassSchedule(null) writes), when the stored values fail
		/// ClassMeetingText.IsValid, when the connection fails, or when the query throws.
		/// </summary>
		public ClassMeeting? ReadChurchClassSchedule()
		{
			CreateSundaySchoolClassesTable();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return null;
			}

			try
			{
				using (var command = new MySqlCommand(
					"SELECT day_of_week, start_minutes, end_minutes FROM sunday_school_class_schedule " +
					"WHERE settings_id = 1;", MelronorConnection))
				using (var reader = command.ExecuteReader())
				{
					if (!reader.Read() || reader.IsDBNull(0) || reader.IsDBNull(1) || reader.IsDBNull(2))
					{
						return null;
					}

					// The columns are passed in SELECT order: day_of_week, start_minutes,
					// end_minutes.
					var meeting = new ClassMeeting(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
					return ClassMeetingText.IsValid(meeting) ? meeting : null;
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("The church class schedule could not be read.", error);
				return null;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Upserts the church class schedule row. A null meeting is accepted and clears the
		/// schedule by writing NULL into all three columns, which ReadChurchClassSchedule then
		/// reports as null. A non-null meeting must pass ClassMeetingText.IsValid, or nothing is
		/// written and false is returned.
		/// </summary>
		public bool SaveChurchClassSchedule(ClassMeeting? meeting)
		{
			if (meeting.HasValue && !ClassMeetingText.IsValid(meeting.Value))
			{
				return false;
			}

			CreateSundaySchoolClassesTable();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return false;
			}

			try
			{
				using (var command = new MySqlCommand(
					@"INSERT INTO sunday_school_class_schedule (settings_id, day_of_week, start_minutes, end_minutes)
					  VALUES (1, @day, @start, @end)
					  ON DUPLICATE KEY UPDATE day_of_week = @day, start_minutes = @start, end_minutes = @end;",
					MelronorConnection))
				{
					if (meeting.HasValue)
					{
						command.Parameters.AddWithValue("@day", meeting.Value.Day);
						command.Parameters.AddWithValue("@start", meeting.Value.StartMinutes);
						command.Parameters.AddWithValue("@end", meeting.Value.EndMinutes);
					}
					else
					{
						// DBNull.Value, not a C# null, is what makes the provider send SQL NULL
						// for these parameters.
						command.Parameters.AddWithValue("@day", DBNull.Value);
						command.Parameters.AddWithValue("@start", DBNull.Value);
						command.Parameters.AddWithValue("@end", DBNull.Value);
					}
					command.ExecuteNonQuery();
					return true;
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("The church class schedule could not be saved.", error);
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Returns a new list holding one class's meetings in stored order. It loads every class's
		/// meetings through ListAllClassMeetings and picks this class out, so each call reads the
		/// whole table. A class id of zero or less, a class with no meetings, or a database failure
		/// all give an empty list, and changing the returned list leaves the dictionary untouched.
		/// </summary>
		public List<ClassMeeting> ListClassMeetings(int classId)
		{
			var meetings = new List<ClassMeeting>();
			if (classId <= 0)
			{
				return meetings;
			}

			var all = ListAllClassMeetings();
			if (all.TryGetValue(classId, out var found) && found != null)
			{
				meetings.AddRange(found);
			}

			return meetings;
		}

		/// <summary>
		/// Reads every row of sunday_school_class_meetings into a dictionary keyed by class id,
		/// with each list ordered by sort_order and then meeting_id. A class with no meetings has
		/// no key. Because the catch only logs, a failure partway through returns the entries
		/// gathered so far, and the caller gets no sign of the error.
		/// </summary>
		public Dictionary<int, List<ClassMeeting>> ListAllClassMeetings()
		{
			var meetings = new Dictionary<int, List<ClassMeeting>>();

			CreateSundaySchoolClassesTable();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return meetings;
			}

			try
			{
				using (var command = new MySqlCommand(
					"SELECT class_id, day_of_week, start_minutes, end_minutes FROM sunday_school_class_meetings " +
					"ORDER BY class_id, sort_order, meeting_id;", MelronorConnection))
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						var classId = reader.GetInt32(0);
						var meeting = new ClassMeeting(reader.GetInt32(1), reader.GetInt32(2), reader.GetInt32(3));
						// Rows arrive sorted by class_id, so each class's list is created on its
						// first row and then filled in order. For example, rows for class 4, class
						// 4 and class 7 give two entries: 4 with two meetings and 7 with one.
						if (!meetings.TryGetValue(classId, out var list))
						{
							list = new List<ClassMeeting>();
							meetings[classId] = list;
						}
						list.Add(meeting);
					}
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("Class meeting times could not be read.", error);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return meetings;
		}

		/// <summary>
		/// Replaces all meetings of a class with the given list, inside one transaction. Meetings
		/// that fail ClassMeetingText.IsValid are skipped silently, and sort_order counts only the
		/// kept ones: for input [valid A, invalid B, valid C], A gets 0 and C gets 1. A null list
		/// deletes every meeting of the class and still returns true. The method returns false for
		/// a class id of zero or less, a failed connection, or any database error.
		/// </summary>
		public bool ReplaceClassMeetings(int classId, IReadOnlyList<ClassMeeting> meetings)
		{
			if (classId <= 0)
			{
				return false;
			}

			CreateSundaySchoolClassesTable();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return false;
			}

			try
			{
				// Disposing the transaction without a Commit, as happens when an exception leaves
				// this block, rolls it back.
				using var transaction = MelronorConnection.BeginTransaction();
				using (var delete = new MySqlCommand(
					"DELETE FROM sunday_school_class_meetings WHERE class_id = @classId;", MelronorConnection))
				{
					// Existing meetings are deleted before the new ones are inserted, and the two
					// steps share one transaction. A failure partway through rolls back and leaves
					// the class with its earlier meetings.
					delete.Transaction = transaction;
					delete.Parameters.AddWithValue("@classId", classId);
					delete.ExecuteNonQuery();

					var order = 0;
					if (meetings != null)
					{
						foreach (var meeting in meetings)
						{
							if (!ClassMeetingText.IsValid(meeting))
							{
								continue;
							}

							using (var insert = new MySqlCommand(
								"INSERT INTO sunday_school_class_meetings " +
								"(class_id, day_of_week, start_minutes, end_minutes, sort_order) " +
								"VALUES (@classId, @day, @start, @end, @sort);", MelronorConnection))
							{
								// Every command has to be given the transaction explicitly,
								// because MySqlConnector rejects a command on a connection with an
								// active transaction unless its Transaction is set.
								insert.Transaction = transaction;
								insert.Parameters.AddWithValue("@classId", classId);
								insert.Parameters.AddWithValue("@day", meeting.Day);
								insert.Parameters.AddWithValue("@start", meeting.StartMinutes);
								insert.Parameters.AddWithValue("@end", meeting.EndMinutes);
								insert.Parameters.AddWithValue("@sort", order);
								insert.ExecuteNonQuery();
							}

							order++;
						}
					}

					transaction.Commit();
					return true;
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("Class meeting times could not be saved.", error);
				return false;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Lists people recorded as visitors (is_visitor nonzero) in this class's attendance for
		/// one session date who have no Active enrollment in that same class, sorted by last name
		/// and then first name. The time of day on sessionDate is dropped, so only the date is
		/// compared. Each row is built by ReadMemberPick from the PersonId, name, BirthDate and
		/// CellPhone columns. Errors are logged and shown in a dialog, and give an empty or partial
		/// list.
		/// </summary>
		public List<SundaySchoolMemberPick> ListSundaySchoolSessionVisitors(int classId, DateTime sessionDate)
		{
			var people = new List<SundaySchoolMemberPick>();
			if (classId <= 0)
			{
				return people;
			}

			CreateSundaySchoolRosterTables();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return people;
			}

			try
			{
				using var command = new MySqlCommand(
					@"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.BirthDate, p.CellPhone
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE s.class_id = @classId
                      AND s.session_date = @sessionDate
                      AND a.is_visitor <> 0
                      AND NOT EXISTS (
                          SELECT 1 FROM sunday_school_enrollment e
                          WHERE e.class_id = s.class_id AND e.person_id = p.PersonId AND e.status = 'Active')
                    ORDER BY p.LastName, p.FirstName;",
					MelronorConnection);
				command.Parameters.AddWithValue("@classId", classId);
				command.Parameters.AddWithValue("@sessionDate", sessionDate.Date);

				using var reader = command.ExecuteReader();

				while (reader.Read())
				{
					people.Add(ReadMemberPick(reader));
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("Sunday School visitors could not be loaded", error);
				OwnedDialog.ShowMessage("Sunday School visitors could not be loaded: " + error.Message,
					"Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return people;
		}

		/// <summary>
		/// Records a person as a present visitor for a class session by passing a one-entry
		/// attendance list to SaveSundaySchoolAttendance, and returns that call's result. Ids of
		/// zero or less return false without touching the database.
		/// </summary>
		public bool AddSundaySchoolVisitor(int classId, DateTime sessionDate, int personId)
		{
			if (classId <= 0 || personId <= 0)
			{
				return false;
			}

			var attendance = new List<SundaySchoolAttendancePick>
			{
				new SundaySchoolAttendancePick { PersonId = personId, Present = true, IsVisitor = true }
			};
			return SaveSundaySchoolAttendance(classId, sessionDate, attendance);
		}

		/// <summary>
		/// Adds a guest to the people table under a family named Guests and returns the new
		/// PersonId. It returns 0 when the name fails PersonNameRules.AllowSave, the connection
		/// fails, no Guests family can be found or created, or a database error occurs, which also
		/// shows a dialog. The family and people table helpers run first because the inserts need
		/// both tables. First and last names are trimmed, and a null phone or comment is stored as
		/// an empty string.
		/// </summary>
		public int CreateSundaySchoolGuest(string firstName, string lastName, string cellPhone, string comments = "")
		{
			string first = (firstName ?? string.Empty).Trim();
			string last = (lastName ?? string.Empty).Trim();
			if (!PersonNameRules.AllowSave(first, last, "Sunday School guest", 0, false))
			{
				return 0;
			}

			FamilyDatabase.Instance.CreateFamiliesTableWithoutHeadFk();
			PeopleDatabase.Instance.CreatePeopleTable();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return 0;
			}

			try
			{
				int guestsFamilyId = 0;

				// The match ignores case and surrounding spaces, so a family stored as "GUESTS" or
				// " guests " is reused. When several families match, the lowest FamilyId wins.
				using (var lookup = new MySqlCommand(
					"SELECT FamilyId FROM families WHERE LOWER(TRIM(FamilyName)) = 'guests' ORDER BY FamilyId LIMIT 1;",
					MelronorConnection))
				using (var reader = lookup.ExecuteReader())
				{
					if (reader.Read() && !reader.IsDBNull(0))
					{
						guestsFamilyId = reader.GetInt32(0);
					}
				}

				// When no Guests family exists, one is created with only its name, and its id is
				// taken from LastInsertedId.
				if (guestsFamilyId <= 0)
				{
					CloseActiveReader(MelronorConnection);

					using (var createFamily = new MySqlCommand(
						"INSERT INTO families (FamilyName) VALUES ('Guests');", MelronorConnection))
					{
						createFamily.ExecuteNonQuery();
						// unchecked narrows the long id to int without raising an overflow
						// exception.
						guestsFamilyId = unchecked((int)createFamily.LastInsertedId);
					}
				}

				if (guestsFamilyId <= 0)
				{
					return 0;
				}

				CloseActiveReader(MelronorConnection);

				using (var insert = new MySqlCommand(
					"INSERT INTO people (FamilyId, FirstName, LastName, CellPhone, Comments) " +
					"VALUES (@familyId, @first, @last, @phone, @comments);", MelronorConnection))
				{
					insert.Parameters.AddWithValue("@familyId", guestsFamilyId);
					insert.Parameters.AddWithValue("@first", first);
					insert.Parameters.AddWithValue("@last", last);
					insert.Parameters.AddWithValue("@phone", cellPhone ?? string.Empty);
					insert.Parameters.AddWithValue("@comments", comments ?? string.Empty);
					insert.ExecuteNonQuery();
					return unchecked((int)insert.LastInsertedId);
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("Sunday School visitor could not be created", error);
				OwnedDialog.ShowMessage("Sunday School visitor could not be created: " + error.Message,
					"Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 0;
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Fills two caller-owned lists with attendance totals for the dates from start through end
		/// inclusive, comparing dates only. people gets one row per person with a present count and
		/// a count of attendance rows; sessions gets one row per session with its class name,
		/// present count and head count. A classId of 0 means every class. Both lists are cleared
		/// first, so a reversed range, a failed connection or an early error leaves them empty; an
		/// error in the second query leaves only people filled.
		/// </summary>
		public void LoadSundaySchoolRangeReport(
			int classId,
			DateTime start,
			DateTime end,
			List<SundaySchoolRangePerson> people,
			List<SundaySchoolRangeSession> sessions)
		{
			people.Clear();
			sessions.Clear();
			if (end.Date < start.Date)
			{
				return;
			}

			CreateSundaySchoolRosterTables();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return;
			}

			try
			{
				using (var command = new MySqlCommand(
					@"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName,
                           SUM(CASE WHEN a.present <> 0 THEN 1 ELSE 0 END) AS present_count,
                           COUNT(*) AS session_count
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    INNER JOIN people p ON p.PersonId = a.person_id
                    WHERE s.session_date >= @start AND s.session_date <= @end
                      AND (@classId = 0 OR s.class_id = @classId)
                    GROUP BY p.PersonId, p.FirstName, p.LastName, p.PreferredName
                    ORDER BY p.LastName, p.FirstName;",
					MelronorConnection))
				{
					// The same @classId acts both as the all-classes switch (0) and as the filter;
					// for example, classId 5 keeps only the sessions of class 5.
					command.Parameters.AddWithValue("@start", start.Date);
					command.Parameters.AddWithValue("@end", end.Date);
					command.Parameters.AddWithValue("@classId", classId);

					using var reader = command.ExecuteReader();

					while (reader.Read())
					{
						// session_count counts this person's attendance rows, not all sessions in
						// the range. A person recorded at 3 of 10 sessions and present at 2 gets
						// PresentCount 2 and SessionCount 3.
						people.Add(new SundaySchoolRangePerson
						{
							PersonId = reader.GetInt32("PersonId"),
							Name = SundaySchoolNames.PersonLabel(
								reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
								reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
								reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName")),
							PresentCount = reader.GetInt32("present_count"),
							SessionCount = reader.GetInt32("session_count")
						});
					}
				}

				// The first reader has to be closed before the second command runs on the same
				// connection.
				CloseActiveReader(MelronorConnection);

				using (var command = new MySqlCommand(
					@"
                    SELECT s.session_date, c.class_name,
                           SUM(CASE WHEN a.present <> 0 THEN 1 ELSE 0 END) AS present_count,
                           COUNT(*) AS head_count
                    FROM sunday_school_attendance a
                    INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                    INNER JOIN sunday_school_classes c ON c.id = s.class_id
                    WHERE s.session_date >= @start AND s.session_date <= @end
                      AND (@classId = 0 OR s.class_id = @classId)
                    GROUP BY s.session_id, s.session_date, c.class_name
                    ORDER BY s.session_date, c.class_name;",
					MelronorConnection))
				{
					command.Parameters.AddWithValue("@start", start.Date);
					command.Parameters.AddWithValue("@end", end.Date);
					command.Parameters.AddWithValue("@classId", classId);

					using var reader = command.ExecuteReader();

					while (reader.Read())
					{
						// head_count counts every attendance row for the session, whether present
						// or not.
						sessions.Add(new SundaySchoolRangeSession
						{
							SessionDate = reader.GetDateTime("session_date"),
							ClassName = reader.IsDBNull(reader.GetOrdinal("class_name")) ? string.Empty : reader.GetString("class_name"),
							PresentCount = reader.GetInt32("present_count"),
							HeadCount = reader.GetInt32("head_count")
						});
					}
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("Sunday School attendance report could not be loaded", error);
				OwnedDialog.ShowMessage("Sunday School attendance report could not be loaded: " + error.Message,
					"Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}
		}

		/// <summary>
		/// Lists active members of a class who were absent from at least absentAtLeast of that
		/// class's last ofLastSundays sessions. When classId is 0 or less, every active class is
		/// checked instead. Both counts are raised to 1 when they are below it. Classes are
		/// processed in class_name order, and AppendAbsenteesForClass appends each class's matches,
		/// so an error midway returns what was gathered so far after the dialog is shown.
		/// </summary>
		public List<SundaySchoolAbsentee> ListSundaySchoolAbsentees(int classId, int absentAtLeast, int ofLastSundays)
		{
			var absentees = new List<SundaySchoolAbsentee>();

			if (absentAtLeast < 1)
			{
				absentAtLeast = 1;
			}

			if (ofLastSundays < 1)
			{
				ofLastSundays = 1;
			}

			CreateSundaySchoolRosterTables();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return absentees;
			}

			try
			{
				var classIds = new List<int>();
				if (classId > 0)
				{
					classIds.Add(classId);
				}
				else
				{
					using (var command = new MySqlCommand(
						"SELECT id FROM sunday_school_classes WHERE is_active = 1 ORDER BY class_name;",
						MelronorConnection))
					using (var reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							classIds.Add(reader.GetInt32(0));
						}
					}
				}

				foreach (var id in classIds)
				{
					// Clears any reader left open by the class-id query or by the previous class
					// before the next class's queries run.
					CloseActiveReader(MelronorConnection);
					AppendAbsenteesForClass(id, absentAtLeast, ofLastSundays, absentees);
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("Sunday School absentees could not be loaded", error);
				OwnedDialog.ShowMessage("Sunday School absentees could not be loaded: " + error.Message,
					"Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return absentees;
		}

		/// <summary>
		/// Lists people who have no Active enrollment in any class, with family name, age text and
		/// contact details, ordered by family name and then person name. Age filtering is done in
		/// C# through BirthDateFitsAgeRange rather than in SQL, and the list stops at 300 entries.
		/// Because of the inner join, a person whose FamilyId has no families row is not listed.
		/// </summary>
		public List<SundaySchoolNotEnrolled> ListPeopleNotEnrolledInSundaySchool(int? ageMin, int? ageMax)
		{
			var people = new List<SundaySchoolNotEnrolled>();

			CreateSundaySchoolRosterTables();

			if (!ConnectToMySqlDatabase(ConnectionAuthorization))
			{
				return people;
			}

			try
			{
				using (var command = new MySqlCommand(
					@"
                    SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.BirthDate, p.CellPhone, p.Email, f.FamilyName
                    FROM people p
                    INNER JOIN families f ON f.FamilyId = p.FamilyId
                    WHERE NOT EXISTS (
                        SELECT 1 FROM sunday_school_enrollment e
                        WHERE e.person_id = p.PersonId AND e.status = 'Active')
                    ORDER BY f.FamilyName, p.LastName, p.FirstName;",
					MelronorConnection))
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						// The 300-person limit is applied here after the age filter, so people
						// matching the age range are not dropped by rows that fail it.
						if (people.Count >= 300)
						{
							break;
						}

						// A NULL BirthDate becomes null, which BirthDateFitsAgeRange accepts, so
						// people with no birth date appear whatever age range is chosen.
						var birthDate = reader.IsDBNull(reader.GetOrdinal("BirthDate"))
							? (DateTime?)null
							: reader.GetDateTime("BirthDate");
						if (!BirthDateFitsAgeRange(birthDate, ageMin, ageMax))
						{
							continue;
						}

						people.Add(new SundaySchoolNotEnrolled
						{
							PersonId = reader.GetInt32("PersonId"),
							Name = SundaySchoolNames.PersonLabel(
								reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
								reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
								reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName")),
							FamilyName = reader.IsDBNull(reader.GetOrdinal("FamilyName")) ? string.Empty : reader.GetString("FamilyName"),
							BirthDate = birthDate,
							AgeText = SundaySchoolNames.AgeText(birthDate),
							Phone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone"),
							Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? string.Empty : reader.GetString("Email")
						});
					}
				}
			}
			catch (Exception error)
			{
				SimpleFileLogger.LogError("People not enrolled in Sunday School could not be loaded", error);
				OwnedDialog.ShowMessage("People not enrolled in Sunday School could not be loaded: " + error.Message,
					"Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				DisconnectFromMySqlDatabase();
			}

			return people;
		}

		/// <summary>
		/// For one class, takes the dates of its most recent ofLastSundays sessions, loads its
		/// Active members, then loads attendance marked present on or after the oldest of those
		/// dates, and counts each member's misses. It must run on an open MelronorConnection: it
		/// neither connects nor disconnects, and exceptions pass up to the caller. A class with no
		/// sessions adds nothing.
		/// </summary>
		private void AppendAbsenteesForClass(int classId, int absentAtLeast, int ofLastSundays, List<SundaySchoolAbsentee> absentees)
		{
			var className = string.Empty;
			var sundays = new List<DateTime>();

			// Sessions are taken newest first, so ofLastSundays 4 keeps the four latest session
			// dates.
			using (var command = new MySqlCommand(
				@"SELECT c.class_name, s.session_date
                  FROM sunday_school_sessions s
                  INNER JOIN sunday_school_classes c ON c.id = s.class_id
                  WHERE s.class_id = @classId
                  ORDER BY s.session_date DESC
                  LIMIT " + ofLastSundays + ";",
				MelronorConnection))
			{
				command.Parameters.AddWithValue("@classId", classId);

				using var reader = command.ExecuteReader();
				while (reader.Read())
				{
					// Every row carries the same class name from the join, and the first non-null
					// one is kept.
					if (className.Length == 0 && !reader.IsDBNull(0))
					{
						className = reader.GetString(0);
					}

					if (!reader.IsDBNull(1))
					{
						sundays.Add(reader.GetDateTime(1).Date);
					}
				}
			}

			if (sundays.Count == 0)
			{
				return;
			}

			var members = new List<SundaySchoolAbsentee>();
			CloseActiveReader(MelronorConnection);

			using (var command = new MySqlCommand(
				@"SELECT p.PersonId, p.FirstName, p.LastName, p.PreferredName, p.CellPhone, p.Email
                  FROM sunday_school_enrollment e
                  INNER JOIN people p ON p.PersonId = e.person_id
                  WHERE e.class_id = @classId AND e.status = 'Active';",
				MelronorConnection))
			{
				command.Parameters.AddWithValue("@classId", classId);

				using var reader = command.ExecuteReader();
				while (reader.Read())
				{
					members.Add(new SundaySchoolAbsentee
					{
						PersonId = reader.GetInt32("PersonId"),
						Name = SundaySchoolNames.PersonLabel(
							reader.IsDBNull(reader.GetOrdinal("FirstName")) ? string.Empty : reader.GetString("FirstName"),
							reader.IsDBNull(reader.GetOrdinal("LastName")) ? string.Empty : reader.GetString("LastName"),
							reader.IsDBNull(reader.GetOrdinal("PreferredName")) ? string.Empty : reader.GetString("PreferredName")),
						ClassName = className,
						Phone = reader.IsDBNull(reader.GetOrdinal("CellPhone")) ? string.Empty : reader.GetString("CellPhone"),
						Email = reader.IsDBNull(reader.GetOrdinal("Email")) ? string.Empty : reader.GetString("Email"),
						SundayCount = sundays.Count
					});
				}
			}

			// Each key joins the person id and the date formatted as yyyy-MM-dd with a bar, so
			// checking one member against one Sunday is a single set lookup.
			var attendance = new HashSet<string>();
			CloseActiveReader(MelronorConnection);

			using (var command = new MySqlCommand(
				@"SELECT a.person_id, s.session_date
                  FROM sunday_school_attendance a
                  INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                  WHERE s.class_id = @classId AND a.present <> 0 AND s.session_date >= @oldest;",
				MelronorConnection))
			{
				command.Parameters.AddWithValue("@classId", classId);
				// Only the oldest chosen date bounds the query, so attendance on other dates may
				// be loaded but is never looked up.
				command.Parameters.AddWithValue("@oldest", sundays.Min());

				using var reader = command.ExecuteReader();
				while (reader.Read())
				{
					var personId = reader.GetInt32(0);
					var day = reader.GetDateTime(1).Date;
					attendance.Add(personId + "|" + day.ToString("yyyy-MM-dd"));
				}
			}

			// With sundays holding 4 dates and absentAtLeast 2, a member present on 3 of them has
			// missed 1 and is skipped. A member present on only 1 has missed 3 and is added with
			// AbsentCount 3.
			foreach (var member in members)
			{
				var missed = 0;
				foreach (var sunday in sundays)
				{
					if (!attendance.Contains(member.PersonId + "|" + sunday.ToString("yyyy-MM-dd")))
					{
						missed++;
					}
				}

				if (missed >= absentAtLeast)
				{
					var absentee = member;
					absentee.AbsentCount = missed;
					absentees.Add(absentee);
				}
			}
		}

		/// <summary>
		/// Decides whether a birth date falls inside an optional age range with both ends
		/// inclusive. It returns true when there is no birth date, no bound at all, or when AgeText
		/// gives empty or non-numeric text, so unknown ages are never filtered out. The age comes
		/// from parsing SundaySchoolNames.AgeText, so the filter uses the same age that is
		/// displayed. With ageMin 10 and ageMax 12, age 12 passes and age 13 fails.
		/// </summary>
		private static bool BirthDateFitsAgeRange(DateTime? birthDate, int? ageMin, int? ageMax)
		{
			if (!birthDate.HasValue || (!ageMin.HasValue && !ageMax.HasValue))
			{
				return true;
			}

			var ageText = SundaySchoolNames.AgeText(birthDate);
			if (ageText.Length == 0 || !int.TryParse(ageText, out var age))
			{
				return true;
			}

			if (ageMin.HasValue && age < ageMin.Value)
			{
				return false;
			}

			if (ageMax.HasValue && age > ageMax.Value)
			{
				return false;
			}

			return true;
		}
	}
}
