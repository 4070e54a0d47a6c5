/*
 * Stores and reads a meeting's printed sign-in sheets, uploaded scans of those sheets, and the
 * roll of attendees that a clerk edits and approves, all in MySQL. Every public method follows the
 * same pattern: it checks a read or write permission, ensures the schema and opens the shared
 * connection, runs its commands, logs any exception and returns an empty, zero or false result,
 * and disconnects in a finally block. Writes that touch several rows run in one transaction that
 * is rolled back on any exception. Roll and scan writes are refused while RollLocked(meetingId) is
 * true. Sign-in slots are saved with one running index across all sides, and readers turn that
 * index back into a column and a row on a 2 by 31 grid.
 */
using MySqlConnector;
using PrineZo.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace PrineZo
{
	/// <summary>
	/// Sign-in sheet and roll storage for the clerk's meetings. The tables store
	/// person ids and meeting ids so the relational links stay intact.
	/// </summary>
	public sealed partial class ClerkDocumentsDatabase : PrineZoDatabase
	{
		/// <summary>
		/// Creates the roll tables when they are absent.
		/// </summary>
		private void EnsureRollTables()
		{
			// CREATE TABLE IF NOT EXISTS makes each statement a no-op on an existing table, so
			// this method can run every time the schema is ensured. Layouts are indexed by meeting
			// because LatestLayout and LayoutsForMeeting look them up that way.
			Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_signin_layouts (
                    layout_id INT AUTO_INCREMENT PRIMARY KEY,
                    meeting_id INT NOT NULL,
                    sides INT NOT NULL,
                    pages INT NOT NULL,
                    writein_lines INT NOT NULL,
                    printed_by INT NOT NULL,
                    printed_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    KEY idx_layout_meeting (meeting_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

			// The composite key (layout_id, side_index, slot_index) makes a repeated slot in one
			// layout fail its insert, and SaveSignInLayout then rolls back the whole sheet.
			// person_id is nullable because write-in blanks carry no person.
			Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_signin_slots (
                    layout_id INT NOT NULL,
                    side_index INT NOT NULL,
                    slot_index INT NOT NULL,
                    person_id INT NULL,
                    display_name VARCHAR(500) NULL,
                    voting_snapshot TINYINT(1) NULL,
                    PRIMARY KEY (layout_id, side_index, slot_index)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

			// The scan bytes live in file_data. The checksum column is what SaveRollScan compares
			// to detect a page already uploaded for the same meeting.
			Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_roll_scans (
                    scan_id INT AUTO_INCREMENT PRIMARY KEY,
                    meeting_id INT NOT NULL,
                    source TINYINT NOT NULL DEFAULT 1,
                    mime_type VARCHAR(255) NOT NULL,
                    file_size BIGINT NOT NULL,
                    checksum CHAR(64) NOT NULL,
                    file_data LONGBLOB NOT NULL,
                    quality TINYINT NOT NULL DEFAULT 0,
                    read_status TINYINT NOT NULL DEFAULT 0,
                    original_file_name VARCHAR(255) NULL,
                    uploaded_by INT NOT NULL,
                    uploaded_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    KEY idx_scan_meeting (meeting_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

			// person_id is nullable because handwritten names that match no person are stored only
			// as written_name.
			Execute(@"
                CREATE TABLE IF NOT EXISTS clerk_roll_entries (
                    entry_id INT AUTO_INCREMENT PRIMARY KEY,
                    meeting_id INT NOT NULL,
                    person_id INT NULL,
                    written_name VARCHAR(500) NULL,
                    is_visitor TINYINT(1) NOT NULL DEFAULT 0,
                    is_voting TINYINT(1) NOT NULL DEFAULT 0,
                    present TINYINT(1) NOT NULL,
                    source TINYINT NOT NULL DEFAULT 0,
                    needs_review TINYINT(1) NOT NULL DEFAULT 0,
                    reviewed_by INT NULL,
                    KEY idx_roll_meeting (meeting_id),
                    KEY idx_roll_person (person_id)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;");

			// CREATE TABLE IF NOT EXISTS leaves an existing table as it is, so these calls supply
			// read_status and original_file_name to a clerk_roll_scans table that lacks them.
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "clerk_roll_scans", "read_status", "TINYINT NOT NULL DEFAULT 0");
			PrineZoDatabase.TryAddColumn(PrineZoDatabase.MelronorConnection, "clerk_roll_scans", "original_file_name", "VARCHAR(255) NULL");
			WidenHostedText("clerk_signin_slots");
			WidenHostedText("clerk_roll_scans");
			WidenHostedText("clerk_roll_entries");
		}

		#region Sign-in

		/// <summary>
		/// Lists the active members for the sign-in sheet with their voting flag,
		/// leaving out the deceased, in sign-in order.
		/// </summary>
		public List<SignInPerson> ListSignInMembers(DateTime onDate, int? minimumAge)
		{
			List<SignInPerson> people = new List<SignInPerson>();
			// The error text from the permission check is not used, and the method returns an
			// empty list without logging anything.
			if (!ViewerMayRead(out string error)) return people;
			if (!EnsureSchema() || !Open()) return people;
			try
			{
				// members and births are parallel lists: births[i] always belongs to members[i],
				// and the voting loop below depends on that pairing.
				List<SignInPerson> members = new List<SignInPerson>();
				List<DateTime?> births = new List<DateTime?>();
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.ActiveMembers(), PrineZoDatabase.MelronorConnection))
				using (MySqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						int personId = reader.GetInt32("PersonId");
						// A non-positive id skips the row before anything is added to either list,
						// which keeps the two lists aligned.
						if (personId <= 0) continue;
						members.Add(new SignInPerson
						{
							PersonId = personId,
							First = ReadText(reader, "FirstName"),
							Last = ReadText(reader, "LastName"),
							Preferred = ReadText(reader, "PreferredName")
						});
						births.Add(ReadBirth(reader));
					}
				}

				// The voting rule is told whether both id lists could be read.
				bool hasAssembly = TryReadPersonIds(ClerkRollSql.ProspectPersonIds(), out var fellowship);
				bool hasUnconfirmed = TryReadPersonIds(ClerkRollSql.UnconfirmedPersonIds(), out var unconfirmed);
				bool prospectRead = hasAssembly && hasUnconfirmed;
				for (int i = 0; i < members.Count; i++)
				{
					SignInPerson person = members[i];
					// The second argument is true for every row here. births[i] is the birth date
					// read alongside members[i].
					person.Voting = ClerkRollRules.MayVoteListed(prospectRead, true, fellowship.Contains(person.PersonId), unconfirmed.Contains(person.PersonId), births[i], minimumAge, onDate);
					people.Add(person);
				}
			}
			catch (Exception ex)
			{
				// Clearing the list keeps a partial member list from reaching the caller. The
				// deceased filter and the sort below still run, on the empty list.
				SimpleFileLogger.LogError("Sign-in members could not be listed.", ex);
				people.Clear();
			}
			finally { DisconnectFromMySqlDatabase(); }
			// The deceased filter runs after the connection is released and outside the try,
			// through a different database object.
			HashSet<int> deceased = PeopleDatabase.Instance.ListDeceasedPersonIds();
			people.RemoveAll(person => deceased.Contains(person.PersonId));
			// The caller receives the list that SortMembers returns.
			return ClerkRollRules.SortMembers(people);
		}

		/// <summary>
		/// Saves a sign-in layout: one layout row and one slot row for each blank,
		/// transactional, so a half-saved sheet cannot exist.
		/// </summary>
		public bool SaveSignInLayout(int meetingId, IReadOnlyList<SignInSide> sides, int writeInLines, out int layoutId)
		{
			layoutId = 0;
			if (meetingId <= 0 || sides == null || sides.Count == 0) return false;
			if (!FilerMayWrite(out _))
				return false;
			if (!EnsureSchema() || !Open()) return false;
			CurrentUser user = UserContext.Current;
			// The try/finally has not started yet, so the connection opened above has to be
			// released here by hand.
			if (user == null || user.UserId <= 0) { DisconnectFromMySqlDatabase(); return false; }
			// The transaction stays null until BeginTransaction succeeds, so the catch block may
			// pass null to RollbackQuiet.
			MySqlTransaction transaction = null;
			try
			{
				transaction = PrineZoDatabase.MelronorConnection.BeginTransaction();
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.InsertLayout(), PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					command.Parameters.AddWithValue("@sides", sides.Count);
					// Only the first side's PageCount is stored, as the page count for the whole
					// layout.
					command.Parameters.AddWithValue("@pages", sides[0].PageCount);
					command.Parameters.AddWithValue("@writeins", writeInLines);
					command.Parameters.AddWithValue("@user", user.UserId);
					command.ExecuteNonQuery();
				}
				// LAST_INSERT_ID() is scoped to the connection, so on this connection it returns
				// the id of the layout row just inserted.
				using (MySqlCommand command = new MySqlCommand("SELECT LAST_INSERT_ID();", PrineZoDatabase.MelronorConnection, transaction))
				{
					layoutId = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
				}
				// slotIndex runs across all sides and is never reset. For example, two sides of 62
				// slots get indexes 0–61 and 62–123, and LoadLatestSignIn uses % 62 to recover
				// each slot's position within its side.
				int slotIndex = 0;
				foreach (SignInSide side in sides)
				{
					foreach (SignInSlot slot in side.Slots)
					{
						// Write-in slots use their own statement and get no person, name or voting
						// parameters.
						string sql = slot.WriteIn ? ClerkRollSql.InsertWriteInSlot() : ClerkRollSql.InsertSlot();
						using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
						{
							command.Parameters.AddWithValue("@layout", layoutId);
							command.Parameters.AddWithValue("@side", side.SideIndex);
							command.Parameters.AddWithValue("@slot", slotIndex);
							if (!slot.WriteIn)
							{
								command.Parameters.AddWithValue("@person", slot.PersonId);
								command.Parameters.AddWithValue("@name", slot.DisplayName ?? string.Empty);
								command.Parameters.AddWithValue("@voting", slot.Voting ? 1 : 0);
							}
							command.ExecuteNonQuery();
							slotIndex++;
						}
					}
				}
				transaction.Commit();
				// The commit has already happened here, and the method reports success only when a
				// positive layout id came back.
				return layoutId > 0;
			}
			catch (Exception ex)
			{
				// Rolling back removes the layout row and any slots inserted so far, so no
				// half-written sheet remains.
				RollbackQuiet(transaction);
				SimpleFileLogger.LogError("The sign-in layout could not be saved.", ex);
				layoutId = 0;
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Reads the meeting's most recent sign-in layout, with its side codes,
		/// as the sides the grid is drawn from.
		/// </summary>
		public List<SignInSide> LoadLatestSignIn(int meetingId)
		{
			List<SignInSide> sides = new List<SignInSide>();
			if (meetingId <= 0) return sides;
			if (!ViewerMayRead(out _)) return sides;
			if (!EnsureSchema() || !Open()) return sides;
			try
			{
				int layoutId = 0;
				// This 1 is only a starting value; it is overwritten as soon as a layout row is
				// read.
				int pageCount = 1;
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.LatestLayout(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						// With no layout for the meeting the list comes back empty, and the
						// finally block still disconnects.
						if (!reader.Read()) return sides;
						layoutId = reader.GetInt32("layout_id");
						pageCount = reader.GetInt32("pages");
						int sideCount = reader.GetInt32("sides");
						// Sides are rebuilt from the stored count rather than read as rows. Even
						// indexes are fronts and odd indexes are backs of the same page, so a
						// count of 3 gives side 0 as page 1 front, side 1 as page 1 back, and side
						// 2 as page 2 front.
						for (int i = 0; i < sideCount; i++)
						{
							bool front = i % 2 == 0;
							int page = i / 2 + 1;
							sides.Add(new SignInSide
							{
								SideIndex = i,
								PageNumber = page,
								PageCount = pageCount,
								Front = front,
								LayoutId = layoutId,
								Mark = ClerkRollRules.SideCode(layoutId, meetingId, page, front)
							});
						}
					}
				}
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.SlotsForLayout(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@layout", layoutId);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							int sideIndex = reader.GetInt32("side_index");
							// Slots whose side index falls outside the stored side count are
							// skipped so that the indexer below cannot go out of range.
							if (sideIndex < 0 || sideIndex >= sides.Count) continue;
							// A null person_id becomes 0, and the slot is then marked WriteIn.
							int personId = ReadInt(reader, "person_id") ?? 0;
							int slotIndex = reader.GetInt32("slot_index");
							// Each side holds 62 positions, laid out as column = position / 31 and
							// row = position % 31. For example, slot index 95 gives position 33,
							// which is column 1, row 2.
							int position = slotIndex % 62;
							sides[sideIndex].Slots.Add(new SignInSlot
							{
								SideIndex = sideIndex,
								Column = position / 31,
								Row = position % 31,
								PersonId = personId,
								DisplayName = ReadText(reader, "display_name"),
								Voting = !reader.IsDBNull(reader.GetOrdinal("voting_snapshot")) && Flag(reader, "voting_snapshot"),
								WriteIn = personId <= 0
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The sign-in layout could not be read.", ex);
				// On error the partly built sides are cleared, so the caller receives either the
				// whole sheet or nothing.
				sides.Clear();
			}
			finally { DisconnectFromMySqlDatabase(); }
			return sides;
		}

		#endregion

		#region Roll

		/// <summary>
		/// Stores a scanned sheet. Returns false for a duplicate
		/// checksum, which is reported as a duplicate rather than a failure.
		/// </summary>
		public bool SaveRollScan(int meetingId, byte[] data, string fileName, int status, out int scanId, out bool duplicate, int source = 1)
		{
			scanId = 0;
			duplicate = false;
			// Input is rejected before any database work when it is empty or larger than
			// 33,554,432 bytes (32 MiB).
			if (meetingId <= 0 || data == null || data.Length == 0 || data.Length > 33554432) return false;
			if (!FilerMayWrite(out _))
				return false;
			if (!EnsureSchema() || !Open()) return false;
			CurrentUser user = UserContext.Current;
			// The try/finally has not started yet, so the connection must be released here.
			if (user == null || user.UserId <= 0) { DisconnectFromMySqlDatabase(); return false; }
			try
			{
				// A locked roll returns false with duplicate left false, which lets the caller
				// tell a lock apart from a duplicate. The finally block still disconnects.
				if (RollLocked(meetingId)) return false;
				string checksum = ClerkDocumentCatalog.Checksum(data);
				// Only checksums of this meeting's scans are collected, so the same page uploaded
				// to a different meeting is not treated as a duplicate.
				List<string> known = new List<string>();
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.ScansForMeeting(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
						while (reader.Read()) known.Add(ReadText(reader, "checksum"));
				}
				if (ClerkRollRules.IsKnownChecksum(known, checksum))
				{
					duplicate = true;
					return false;
				}
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.InsertScan(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					// Any non-zero source is stored as 1, so the column holds only 0 or 1.
					command.Parameters.AddWithValue("@source", source != 0 ? 1 : 0);
					// The MIME type is always stored as image/png, whatever the bytes contain.
					command.Parameters.AddWithValue("@mime", "image/png");
					command.Parameters.AddWithValue("@size", (long)data.Length);
					command.Parameters.AddWithValue("@checksum", checksum);
					// The blob parameter is given an explicit LongBlob type instead of the type
					// AddWithValue would infer.
					command.Parameters.Add("@data", MySqlDbType.LongBlob).Value = data;
					command.Parameters.AddWithValue("@status", status);
					// A blank or whitespace file name is stored as scan.png.
					command.Parameters.AddWithValue("@fileName", string.IsNullOrWhiteSpace(fileName) ? "scan.png" : fileName);
					command.Parameters.AddWithValue("@user", user.UserId);
					command.ExecuteNonQuery();
					// LastInsertedId on the command carries the new scan_id, so no separate query
					// is needed.
					scanId = (int)command.LastInsertedId;
					return scanId > 0;
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A scanned sign-in page could not be stored.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Records what the clerk finds of a scanned page.
		/// </summary>
		public bool SetScanStatus(int meetingId, int scanId, int status)
		{
			if (meetingId <= 0 || scanId <= 0) return false;
			if (!FilerMayWrite(out _))
				return false;
			if (!EnsureSchema() || !Open()) return false;
			try
			{
				// A locked roll returns false before the update, and the finally block still
				// disconnects.
				if (RollLocked(meetingId)) return false;
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.UpdateScanStatus(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@status", status);
					command.Parameters.AddWithValue("@id", scanId);
					command.Parameters.AddWithValue("@meeting", meetingId);
					// The meeting id is passed together with the scan id. The result is true only
					// when ExecuteNonQuery reports at least one row.
					return command.ExecuteNonQuery() > 0;
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("A scanned page status could not be saved.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Replaces the roll for a meeting wholesale, which is the intended
		/// editing model: the clerk changes the list and saves it.
		/// </summary>
		public bool ReplaceRollEntries(int meetingId, IReadOnlyList<RollPerson> people)
		{
			if (meetingId <= 0 || people == null) return false;
			if (!FilerMayWrite(out _))
				return false;
			if (!EnsureSchema() || !Open()) return false;
			MySqlTransaction transaction = null;
			try
			{
				// The lock check runs before a transaction exists, so returning here leaves
				// nothing to roll back.
				if (RollLocked(meetingId)) return false;
				// Unlike the other writes, a missing user does not stop this method. userId falls
				// to 0, and every entry is then saved with a null reviewed_by.
				int userId = UserContext.Current?.UserId ?? 0;
				transaction = PrineZoDatabase.MelronorConnection.BeginTransaction();
				// The delete and all inserts share one transaction, so a failed insert restores
				// the previous roll. An empty people list clears the roll and still returns true.
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.ClearEntries(), PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					command.ExecuteNonQuery();
				}
				foreach (RollPerson person in people)
				{
					// Null people are skipped; they neither fail the save nor leave a row.
					if (person == null) continue;
					// A non-positive PersonId marks a write-in. Write-ins are saved with source 1
					// and members with source 0.
					bool write = person.PersonId <= 0;
					string sql = write ? ClerkRollSql.InsertWriteInEntry() : ClerkRollSql.InsertMemberEntry();
					using (MySqlCommand command = new MySqlCommand(sql, PrineZoDatabase.MelronorConnection, transaction))
					{
						command.Parameters.AddWithValue("@meeting", meetingId);
						command.Parameters.AddWithValue("@name", person.Name ?? string.Empty);
						command.Parameters.AddWithValue("@present", person.Present ? 1 : 0);
						command.Parameters.AddWithValue("@review", person.NeedsLook ? 1 : 0);
						command.Parameters.AddWithValue("@source", write ? 1 : 0);
						// reviewed_by is set only when the clerk chose the person and a user is
						// known. ListRollEntries reads back any positive reviewed_by as Reviewed.
						command.Parameters.AddWithValue("@reviewedBy", person.ClerkChosen && userId > 0 ? (object)userId : DBNull.Value);
						if (!write)
						{
							command.Parameters.AddWithValue("@person", person.PersonId);
							// Member entries are always saved as not visitors.
							command.Parameters.AddWithValue("@visitor", 0);
							command.Parameters.AddWithValue("@voting", person.Voting ? 1 : 0);
						}
						command.ExecuteNonQuery();
					}
				}
				transaction.Commit();
				return true;
			}
			catch (Exception ex)
			{
				RollbackQuiet(transaction);
				SimpleFileLogger.LogError("The roll could not be saved.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Lists the roll for a meeting.
		/// </summary>
		public List<ClerkRollEntry> ListRollEntries(int meetingId)
		{
			List<ClerkRollEntry> entries = new List<ClerkRollEntry>();
			if (meetingId <= 0) return entries;
			if (!ViewerMayRead(out _)) return entries;
			if (!EnsureSchema() || !Open()) return entries;
			try
			{
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.EntriesForMeeting(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							entries.Add(new ClerkRollEntry
							{
								EntryId = reader.GetInt32("entry_id"),
								PersonId = ReadInt(reader, "person_id") ?? 0,
								Name = ReadText(reader, "written_name"),
								Visitor = Flag(reader, "is_visitor"),
								Voting = Flag(reader, "is_voting"),
								Present = Flag(reader, "present"),
								NeedsLook = Flag(reader, "needs_review"),
								Reviewed = (ReadInt(reader, "reviewed_by") ?? 0) > 0
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The list is not cleared here, so entries read before an exception are still
				// returned.
				SimpleFileLogger.LogError("The roll could not be read.", ex);
			}
			finally { DisconnectFromMySqlDatabase(); }
			return entries;
		}

		/// <summary>
		/// True when the meeting's roll has been approved and is therefore locked.
		/// </summary>
		public bool IsRollApproved(int meetingId)
		{
			if (meetingId <= 0) return false;
			if (!ViewerMayRead(out _)) return false;
			if (!EnsureSchema() || !Open()) return false;
			try
			{
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.RollApproved(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
						return reader.Read() && !reader.IsDBNull(0);
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The roll lock could not be read.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Approves the roll, storing its totals with the meeting.
		/// </summary>
		public bool ApproveRoll(int meetingId, RollTotals totals, int votingOnRolls)
		{
			if (meetingId <= 0 || totals == null) return false;
			if (!FilerMayWrite(out _))
				return false;
			if (!EnsureSchema() || !Open()) return false;
			CurrentUser user = UserContext.Current;
			if (user == null || user.UserId <= 0) { DisconnectFromMySqlDatabase(); return false; }
			try
			{
				// No RollLocked check is made here, so approving an already approved meeting runs
				// the update again.
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.ApproveMeeting(), PrineZoDatabase.MelronorConnection))
				{
					// The approval time is the local clock time of this machine.
					command.Parameters.AddWithValue("@when", DateTime.Now);
					command.Parameters.AddWithValue("@user", user.UserId);
					command.Parameters.AddWithValue("@present", totals.Present);
					command.Parameters.AddWithValue("@votingPresent", totals.VotingPresent);
					// votingOnRolls is passed in separately from totals and stored next to them.
					command.Parameters.AddWithValue("@votingOnRolls", votingOnRolls);
					command.Parameters.AddWithValue("@needed", totals.Needed);
					command.Parameters.AddWithValue("@met", totals.Met ? 1 : 0);
					command.Parameters.AddWithValue("@meeting", meetingId);
					return command.ExecuteNonQuery() > 0;
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The roll could not be approved.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Reopens a meeting. Admin or the local Church Clerk only.
		/// </summary>
		public bool ReopenRoll(int meetingId)
		{
			// This method checks neither the read nor the write permission. Access depends only on
			// MayReopen, and a null viewer counts as neither admin nor Church Clerk.
			CurrentUser viewer = UserContext.Current;
			bool admin = viewer?.IsAdmin ?? false;
			bool churchClerk = ScreenAccessMap.IsChurchClerkName(viewer?.RoleName);
			if (meetingId <= 0 || !ClerkRollRules.MayReopen(admin, churchClerk)) return false;
			if (!EnsureSchema() || !Open()) return false;
			try
			{
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.ReopenMeeting(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					return command.ExecuteNonQuery() > 0;
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The roll could not be reopened.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Writes a self-contained audit row for the roll. Failure-safe.
		/// </summary>
		public void WriteRollAudit(int documentId, string action, string title)
		{
			// Nothing is returned, and every failure is only logged, so callers cannot tell
			// whether the audit row was written. No permission check is made.
			if (documentId <= 0) return;
			if (!EnsureSchema() || !Open()) return;
			CurrentUser user = UserContext.Current;
			// Without a signed-in user no audit row is written.
			if (user == null || user.UserId <= 0) { DisconnectFromMySqlDatabase(); return; }
			try
			{
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.InsertAudit(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@id", documentId);
					command.Parameters.AddWithValue("@action", action ?? string.Empty);
					command.Parameters.AddWithValue("@user", user.UserId);
					command.Parameters.AddWithValue("@title", title ?? string.Empty);
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The roll audit row could not be written.", ex);
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Returns the id of an existing layout whose slots match the given
		/// sides, or zero when the sheet is new.
		/// </summary>
		public int FindIdenticalSignIn(int meetingId, IReadOnlyList<SignInSide> sides)
		{
			if (meetingId <= 0 || sides == null || sides.Count == 0) return 0;
			if (!ViewerMayRead(out _)) return 0;
			if (!EnsureSchema() || !Open()) return 0;
			try
			{
				// Each tuple holds a layout id and its stored side count, which ReadSlots needs to
				// rebuild that layout.
				List<(int Id, int Sides)> layouts = new List<(int, int)>();
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.LayoutsForMeeting(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
						while (reader.Read()) layouts.Add((reader.GetInt32("layout_id"), reader.GetInt32("sides")));
				}
				// Layouts are compared by their Fingerprint strings using an ordinal comparison.
				// The first saved layout that matches, in query order, wins.
				string mine = Fingerprint(sides);
				foreach ((int id, int sideCount) in layouts)
				{
					List<SignInSide> saved = ReadSlots(id, sideCount);
					if (string.Equals(Fingerprint(saved), mine, StringComparison.Ordinal))
						return id;
				}
			}
			catch (Exception ex)
			{
				// After an error the method returns 0, the same value as "no identical sheet", so
				// the caller treats the sheet as new.
				SimpleFileLogger.LogError("A sign-in layout could not be compared.", ex);
			}
			finally { DisconnectFromMySqlDatabase(); }
			return 0;
		}

		/// <summary>
		/// Removes a saved layout and its slots so the current sheet replaces it.
		/// </summary>
		public bool DeleteSignInLayout(int meetingId, int layoutId)
		{
			if (meetingId <= 0 || layoutId <= 0) return false;
			if (!FilerMayWrite(out _))
				return false;
			if (!EnsureSchema() || !Open()) return false;
			MySqlTransaction transaction = null;
			try
			{
				transaction = PrineZoDatabase.MelronorConnection.BeginTransaction();
				// Slots are deleted before their layout, inside one transaction, so a failure
				// leaves both in place.
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.DeleteSlots(), PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@layout", layoutId);
					command.ExecuteNonQuery();
				}
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.DeleteLayout(), PrineZoDatabase.MelronorConnection, transaction))
				{
					command.Parameters.AddWithValue("@layout", layoutId);
					command.Parameters.AddWithValue("@meeting", meetingId);
					// The layout delete also filters on the meeting. The method returns true even
					// when no row matched.
					command.ExecuteNonQuery();
				}
				transaction.Commit();
				return true;
			}
			catch (Exception ex)
			{
				RollbackQuiet(transaction);
				SimpleFileLogger.LogError("A sign-in layout could not be removed.", ex);
				return false;
			}
			finally { DisconnectFromMySqlDatabase(); }
		}

		/// <summary>
		/// Reads every saved layout for the meeting as its sides.
		/// </summary>
		public List<SignInSide> LoadAllSignIn(int meetingId)
		{
			List<SignInSide> sides = new List<SignInSide>();
			if (meetingId <= 0) return sides;
			if (!ViewerMayRead(out _)) return sides;
			if (!EnsureSchema() || !Open()) return sides;
			try
			{
				// Each tuple holds a layout's id, page count and side count, read from the same
				// query FindIdenticalSignIn uses.
				List<(int Id, int Pages, int SideCount)> layouts = new List<(int, int, int)>();
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.LayoutsForMeeting(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
						while (reader.Read())
							layouts.Add((reader.GetInt32("layout_id"), reader.GetInt32("pages"), reader.GetInt32("sides")));
				}
				// Sides from every layout are appended in query order into one flat list. Unlike
				// FindIdenticalSignIn, this uses the ReadSlots overload that also takes pages and
				// the meeting id.
				foreach ((int id, int pages, int sideCount) in layouts)
					sides.AddRange(ReadSlots(id, sideCount, pages, meetingId));
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The sign-in layouts could not be read.", ex);
				sides.Clear();
			}
			finally { DisconnectFromMySqlDatabase(); }
			return sides;
		}

		#endregion

		/// <summary>
		/// Lists the scanned pages uploaded for a meeting, with their bytes.
		/// </summary>
		public List<ClerkRollScan> ListRollScans(int meetingId)
		{
			List<ClerkRollScan> scans = new List<ClerkRollScan>();
			if (meetingId <= 0) return scans;
			if (!ViewerMayRead(out _)) return scans;
			if (!EnsureSchema() || !Open()) return scans;
			try
			{
				using (MySqlCommand command = new MySqlCommand(ClerkRollSql.ScansForMeeting(), PrineZoDatabase.MelronorConnection))
				{
					command.Parameters.AddWithValue("@meeting", meetingId);
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							// Every scan's full file bytes are loaded here, not only its metadata.
							int dataOrdinal = reader.GetOrdinal("file_data");
							// A null value, or a value that is not a byte array, becomes an empty
							// array, so Data is never null.
							byte[] data = reader.IsDBNull(dataOrdinal) ? Array.Empty<byte>() : (reader.GetValue(dataOrdinal) as byte[] ?? Array.Empty<byte>());
							scans.Add(new ClerkRollScan
							{
								ScanId = reader.GetInt32("scan_id"),
								Data = data,
								Checksum = ReadText(reader, "checksum"),
								Status = reader.IsDBNull(reader.GetOrdinal("read_status")) ? 0 : reader.GetInt32("read_status"),
								FileName = ReadText(reader, "original_file_name")
							});
						}
					}
				}
			}
			catch (Exception ex)
			{
				SimpleFileLogger.LogError("The scanned sign-in pages could not be read.", ex);
				// On error the list is cleared, so the caller receives either every scan or none.
				scans.Clear();
			}
			finally { DisconnectFromMySqlDatabase(); }
			return scans;
		}
	}
}
