/*
 * Stores and reads the records of a VBS event in MySQL: payment marks, volunteers and their day
 * assignments, time blocks, per-day check-in sessions, child attendance and pickup lists. Each
 * public method that touches the database checks its input, usually calls EnsureVbsSchema, opens
 * the shared MelronorConnection, runs parameterized SQL and closes the connection in a finally
 * block. Errors are logged through SimpleFileLogger and turned into an empty list, 0 or false, so
 * callers cannot tell a failure from "nothing found". Volunteers must exist before they can be
 * assigned. EnsureVbsSession yields the session id that check-in, check-out and tag lookups need.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySqlConnector;
using QRCoder;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        // -------------------- ============== --------------------
        // -------------------- ADMIN FUNCTIONS --------------------
        // -------------------- ============== --------------------

        /// <summary>Marks a VBS registration as paid after a Stripe Checkout payment.</summary>
        public void MarkVbsPaidByToken(string token, int paidCents)
        {
            // A null token becomes empty, and a blank token returns before the schema check or any
            // connection is made.
            string t = (token ?? string.Empty).Trim();
            if (t.Length == 0)
                return;
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return;
            try
            {
                // The pay_method='' condition limits the update to a registration not yet marked
                // paid. A second call with the same token therefore changes no row, and an unknown
                // token also changes nothing without raising an error.
                using (MySqlCommand cmd = new MySqlCommand("UPDATE vbs_registrations SET paid_cents=@paid, pay_method=@method WHERE pay_token=@token AND pay_method='';", MelronorConnection))
                {
                    // Negative amounts are stored as zero, so -500 becomes 0 while 2500 stays
                    // 2500.
                    cmd.Parameters.AddWithValue("@paid", paidCents < 0 ? 0 : paidCents);
                    cmd.Parameters.AddWithValue("@method", "stripe");
                    // The token is passed through Cut with 64, the same length argument used for
                    // the pay_token match.
                    cmd.Parameters.AddWithValue("@token", Cut(t, 64));
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the method returns nothing, so the
                // caller gets no sign of whether the payment was recorded.
                SimpleFileLogger.LogError("A VBS Stripe payment could not be saved.", ex);
            }
            finally
            {
                // This runs after success, after a swallowed exception and after the early return
                // paths inside the try block, so the connection is never left open.
                DisconnectFromMySqlDatabase();
            }
        }

        // -------------------- ============== --------------------
        // -------------------- VBS STAFF       --------------------
        // -------------------- ============== --------------------

        /// <summary>True when this login identity already volunteered before.</summary>
        public bool VbsVolunteerMailExists(string identity)
        {
            // A null or blank identity returns false at once, without querying.
            string m = (identity ?? string.Empty).Trim();
            if (m.Length == 0)
                return false;
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return false;
            try
            {
                // Only existence matters, so LIMIT 1 stops at the first matching row.
                using (MySqlCommand cmd = new MySqlCommand("SELECT volunteer_id FROM vbs_volunteers WHERE mail_identity=@mail LIMIT 1;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@mail", Cut(m, 255));
                    object value = cmd.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches, and DBNull when the selected
                    // column is NULL, so both count as "not volunteered".
                    return value != null && value != DBNull.Value;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS volunteer mail could not be checked.", ex);
                // A failed query also reports false, which the caller sees the same way as "no
                // earlier volunteer".
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Looks up people by email, by full name, or by both, and returns at most 25 hits. It
        /// reads the people table directly and does not call EnsureVbsSchema.
        /// </summary>
        public List<VbsPersonHit> FindVbsPeople(string email, string first, string last)
        {
            List<VbsPersonHit> hits = new List<VbsPersonHit>();
            string em = (email ?? string.Empty).Trim();
            string fn = (first ?? string.Empty).Trim();
            string ln = (last ?? string.Empty).Trim();
            // A search needs either an email or both names. For example, first "Ann" with a blank
            // last name and no email returns the empty list without a query.
            if (em.Length == 0 && (fn.Length == 0 || ln.Length == 0))
                return hits;
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return hits;
            try
            {
                // Each half of the OR is switched off when its parameter is empty, so a blank
                // email never matches people whose Email is blank. Matching is case-insensitive
                // through LOWER on both sides, and a person found by either email or name appears
                // once.
                using (MySqlCommand cmd = new MySqlCommand("SELECT PersonId, IFNULL(FamilyId, 0), IFNULL(FirstName, ''), IFNULL(LastName, ''), IFNULL(Email, '') FROM people WHERE (@email <> '' AND Email <> '' AND LOWER(Email)=LOWER(@email)) OR (@first <> '' AND @last <> '' AND LOWER(FirstName)=LOWER(@first) AND LOWER(LastName)=LOWER(@last)) LIMIT 25;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@email", em);
                    cmd.Parameters.AddWithValue("@first", fn);
                    cmd.Parameters.AddWithValue("@last", ln);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // The IFNULL wrappers in the SELECT keep GetInt32 and GetString from
                        // meeting NULL. A person without a family gets HouseholdId 0.
                        hits.Add(new VbsPersonHit { PersonId = reader.GetInt32(0), HouseholdId = reader.GetInt32(1), FirstName = reader.GetString(2), LastName = reader.GetString(3), Email = reader.GetString(4) });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("People could not be matched for a VBS registration.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return hits;
        }

        /// <summary>
        /// Returns the new volunteer_id, or 0 when the connection cannot be opened or the insert
        /// fails. Callers must treat 0 as "not saved".
        /// </summary>
        public int InsertVbsVolunteer(VbsVolunteerDraft draft, string identity = null)
        {
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return 0;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_volunteers (event_id, person_id, volunteer_name, email, phone, role_code, mail_identity) VALUES (@event, @person, @name, @email, @phone, @role, @mail);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", draft.EventId);
                    // A PersonId of zero or less is stored as NULL. ListVbsVolunteers reads that
                    // back as 0 through IFNULL.
                    cmd.Parameters.AddWithValue("@person", draft.PersonId > 0 ? (object)draft.PersonId : DBNull.Value);
                    cmd.Parameters.AddWithValue("@name", Cut(draft.Name, 200));
                    cmd.Parameters.AddWithValue("@email", Cut(draft.Email, 254));
                    cmd.Parameters.AddWithValue("@phone", Cut(draft.Phone, 50));
                    cmd.Parameters.AddWithValue("@role", Cut(draft.RoleCode, 40));
                    string m = (identity ?? string.Empty).Trim();
                    // A blank identity is stored as NULL rather than an empty string, so
                    // VbsVolunteerMailExists, which rejects blank input, can never match it.
                    cmd.Parameters.AddWithValue("@mail", m.Length > 0 ? (object)Cut(m, 255) : (object)DBNull.Value);
                    cmd.ExecuteNonQuery();
                    // LastInsertedId is a long and is cast to int for the returned id.
                    return (int)cmd.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS volunteer could not be saved.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns every volunteer of one event sorted by name, with volunteer_id breaking ties so
        /// that volunteers with the same name keep a fixed order.
        /// </summary>
        public List<VbsVolunteerDraft> ListVbsVolunteers(int eventId)
        {
            List<VbsVolunteerDraft> rows = new List<VbsVolunteerDraft>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return rows;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT volunteer_id, event_id, IFNULL(person_id, 0), volunteer_name, email, phone, role_code FROM vbs_volunteers WHERE event_id=@event ORDER BY volunteer_name, volunteer_id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        rows.Add(new VbsVolunteerDraft { VolunteerId = reader.GetInt32(0), EventId = reader.GetInt32(1), PersonId = reader.GetInt32(2), Name = reader.GetString(3), Email = reader.GetString(4), Phone = reader.GetString(5), RoleCode = reader.GetString(6) });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("VBS volunteers could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        /// <summary>
        /// Returns true only when a new assignment row was inserted.
        /// </summary>
        public bool AssignVbsVolunteer(int eventId, int volunteerId, DateTime day, string roleCode)
        {
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return false;
            try
            {
                using MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_assignments (event_id, volunteer_id, serve_date, role_code) VALUES (@event, @volunteer, @day, @role);", MelronorConnection);
                cmd.Parameters.AddWithValue("@event", eventId);
                cmd.Parameters.AddWithValue("@volunteer", volunteerId);
                // Only the date part is stored, so two calls for the same day at different times
                // target the same serve_date.
                cmd.Parameters.AddWithValue("@day", day.Date);
                cmd.Parameters.AddWithValue("@role", Cut(roleCode, 40));
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (MySqlException ex) when (ex.Number == 1062)
            {
                return false;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS assignment could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The INNER JOIN drops assignments whose volunteer row no longer exists. Rows are ordered
        /// by serve date, then volunteer name.
        /// </summary>
        public List<VbsAssignmentDraft> ListVbsAssignments(int eventId)
        {
            List<VbsAssignmentDraft> rows = new List<VbsAssignmentDraft>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return rows;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT a.assignment_id, a.event_id, a.volunteer_id, v.volunteer_name, v.email, v.phone, a.serve_date, a.role_code, a.reminded_at FROM vbs_assignments a INNER JOIN vbs_volunteers v ON v.volunteer_id = a.volunteer_id WHERE a.event_id=@event ORDER BY a.serve_date, v.volunteer_name;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Reminded is true when reminded_at holds any timestamp. MarkVbsReminded
                        // sets it, and VbsRemindersDue filters on it.
                        rows.Add(new VbsAssignmentDraft { AssignmentId = reader.GetInt32(0), EventId = reader.GetInt32(1), VolunteerId = reader.GetInt32(2), VolunteerName = reader.GetString(3), Email = reader.GetString(4), Phone = reader.GetString(5), ServeDate = reader.GetDateTime(6), RoleCode = reader.GetString(7), Reminded = !reader.IsDBNull(8) });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("VBS assignments could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        /// <summary>Assignments in a serve-date range that have not yet been reminded.</summary>
        public List<VbsAssignmentDraft> VbsRemindersDue(int eventId, DateTime from, DateTime through)
        {
            // Filters in memory after loading all of the event's assignments, so it inherits that
            // method's connection handling and its empty result on failure. Both bounds are
            // inclusive and compare dates only. For example, from day 3 at 18:00 through day 4 at
            // 08:00 covers every assignment on days 3 and 4, and from later than through yields an
            // empty list.
            return ListVbsAssignments(eventId).Where(row => row.ServeDate.Date >= from.Date && row.ServeDate.Date <= through.Date && !row.Reminded).ToList();
        }

        public void MarkVbsReminded(int assignmentId)
        {
            // Ids of zero or less are ignored without touching the database.
            if (assignmentId <= 0)
                return;
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return;
            try
            {
                // Setting reminded_at removes the assignment from later VbsRemindersDue results.
                // Calling this again overwrites the timestamp with the current time.
                using (MySqlCommand cmd = new MySqlCommand("UPDATE vbs_assignments SET reminded_at=NOW() WHERE assignment_id=@id;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@id", assignmentId);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS reminder could not be marked.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns the new block_id, or 0 on a connection or insert failure.
        /// </summary>
        public int InsertVbsBlock(VbsBlockDraft block)
        {
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return 0;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_blocks (event_id, group_id, block_date, start_time, end_time, room_name, facility_id, teacher_name, teacher_person_id) VALUES (@event, @group, @day, @start, @end, @room, @facility, @teacher, @teacherId);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", block.EventId);
                    cmd.Parameters.AddWithValue("@group", block.GroupId);
                    cmd.Parameters.AddWithValue("@day", block.BlockDate.Date);
                    // The start and end times go in as separate values next to the date-only
                    // block_date.
                    cmd.Parameters.AddWithValue("@start", block.Start);
                    cmd.Parameters.AddWithValue("@end", block.End);
                    cmd.Parameters.AddWithValue("@room", Cut(block.RoomName, 120));
                    // Optional facility and teacher ids of zero or less become NULL. ListVbsBlocks
                    // maps them back to 0.
                    cmd.Parameters.AddWithValue("@facility", block.FacilityId > 0 ? (object)block.FacilityId : DBNull.Value);
                    cmd.Parameters.AddWithValue("@teacher", Cut(block.TeacherName, 200));
                    cmd.Parameters.AddWithValue("@teacherId", block.TeacherPersonId > 0 ? (object)block.TeacherPersonId : DBNull.Value);
                    cmd.ExecuteNonQuery();
                    return (int)cmd.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS time block could not be saved.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public List<VbsBlockDraft> ListVbsBlocks(int eventId)
        {
            List<VbsBlockDraft> rows = new List<VbsBlockDraft>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return rows;
            try
            {
                // The LEFT JOIN keeps blocks whose group row is missing; they come back with an
                // empty GroupName. Ordering by date, then start time, then group name gives a
                // day-by-day timetable.
                using (MySqlCommand cmd = new MySqlCommand("SELECT b.block_id, b.event_id, b.group_id, IFNULL(g.group_name, ''), b.block_date, b.start_time, b.end_time, b.room_name, IFNULL(b.facility_id, 0), b.teacher_name, IFNULL(b.teacher_person_id, 0) FROM vbs_blocks b LEFT JOIN vbs_groups g ON g.group_id = b.group_id WHERE b.event_id=@event ORDER BY b.block_date, b.start_time, g.group_name;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        rows.Add(new VbsBlockDraft { BlockId = reader.GetInt32(0), EventId = reader.GetInt32(1), GroupId = reader.GetInt32(2), GroupName = reader.GetString(3), BlockDate = reader.GetDateTime(4), Start = reader.GetTimeSpan(5), End = reader.GetTimeSpan(6), RoomName = reader.GetString(7), FacilityId = reader.GetInt32(8), TeacherName = reader.GetString(9), TeacherPersonId = reader.GetInt32(10) });
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("VBS time blocks could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        // -------------------- ============ --------------------
        // -------------------- CHECK-IN     --------------------
        // -------------------- ============ --------------------

        /// <summary>Opens (or fetches) the attendance session for one event day.</summary>
        public int EnsureVbsSession(int eventId, DateTime day)
        {
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return 0;
            try
            {
                // When the insert hits a duplicate key for an existing event day,
                // LAST_INSERT_ID(session_id) makes the existing id the connection's last insert
                // id. LastInsertedId therefore returns the session id in both cases: a first call
                // might create session 7, and a repeat call for the same day also returns 7.
                using (MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_sessions (event_id, session_date) VALUES (@event, @day) ON DUPLICATE KEY UPDATE session_id = LAST_INSERT_ID(session_id);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    cmd.Parameters.AddWithValue("@day", day.Date);
                    cmd.ExecuteNonQuery();
                    return (int)cmd.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS check-in session could not be opened.", ex);
                // 0 means no session id is available. Check-in, check-out and tag lookups all
                // reject a session id of 0 or less.
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Approved registered children with their attendance (if any) for one event day.</summary>
        public List<VbsRosterRow> VbsRoster(int eventId, DateTime day)
        {
            List<VbsRosterRow> rows = new List<VbsRosterRow>();
            // Remembers each child's registration, so the pickup names loaded by the second query
            // can be attached to the right roster rows.
            Dictionary<int, int> registrationOf = new Dictionary<int, int>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return rows;
            try
            {
                // Only children of Approved registrations with placement 'Registered' are listed.
                // The LEFT JOINs to the session of that day and its attendance keep children who
                // have no session or attendance yet; they get MatchingNumber 0 and CheckedIn and
                // CheckedOut false.
                using (MySqlCommand cmd = new MySqlCommand("SELECT c.child_id, c.registration_id, IFNULL(c.group_id, 0), IFNULL(g.group_name, ''), CONCAT(c.first_name, ' ', c.last_name), c.allergies, c.medical_notes, IFNULL(a.matching_number, 0), a.checked_in_at, a.checked_out_at FROM vbs_children c INNER JOIN vbs_registrations r ON r.registration_id = c.registration_id LEFT JOIN vbs_groups g ON g.group_id = c.group_id LEFT JOIN vbs_sessions s ON s.event_id = r.event_id AND s.session_date = @day LEFT JOIN vbs_attendance a ON a.session_id = s.session_id AND a.child_id = c.child_id WHERE r.event_id=@event AND r.status='Approved' AND c.placement='Registered' ORDER BY g.group_name, c.first_name;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    cmd.Parameters.AddWithValue("@day", day.Date);
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int childId = reader.GetInt32(0);
                            registrationOf[childId] = reader.GetInt32(1);
                            // Trim removes the space CONCAT leaves when one name part is empty, so
                            // "" and "Lee" give "Lee" rather than " Lee".
                            rows.Add(new VbsRosterRow { ChildId = childId, GroupId = reader.GetInt32(2), GroupName = reader.GetString(3), ChildName = reader.GetString(4).Trim(), Allergies = reader.GetString(5), MedicalNotes = reader.GetString(6), MatchingNumber = reader.GetInt32(7), CheckedIn = !reader.IsDBNull(8), CheckedOut = !reader.IsDBNull(9) });
                        }
                    }
                }
                Dictionary<int, List<string>> authorized = new Dictionary<int, List<string>>();
                // Loads pickup names for every registration of the event, including non-approved
                // ones. Only names whose registration appears in registrationOf reach a roster
                // row.
                using (MySqlCommand cmd = new MySqlCommand("SELECT p.registration_id, p.person_name FROM vbs_pickups p INNER JOIN vbs_registrations r ON r.registration_id = p.registration_id WHERE r.event_id=@event;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        int reg = reader.GetInt32(0);
                        if (!authorized.TryGetValue(reg, out List<string> names))
                        {
                            names = new List<string>();
                            authorized[reg] = names;
                        }
                        names.Add(reader.GetString(1));
                    }
                }
                foreach (VbsRosterRow row in rows)
                {
                    // Siblings under the same registration receive the same List instance, so
                    // changing one child's Pickups list changes it for all of them.
                    if (registrationOf.TryGetValue(row.ChildId, out int registrationId) && authorized.TryGetValue(registrationId, out List<string> names))
                        row.Pickups = names;
                }
            }
            catch (Exception ex)
            {
                // Rows read before a failure are still returned. If only the pickup query fails,
                // the caller gets the roster without pickup names.
                SimpleFileLogger.LogError("The VBS check-in list could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        /// <summary>Checks a child in (or back in) and reports the security code.</summary>
        public int CheckInVbsChild(int sessionId, int childId, int groupId, int matchingNumber)
        {
            // A missing session, missing child or non-positive code returns 0 before any database
            // work. That 0 is also the failure result.
            if (sessionId <= 0 || childId <= 0 || matchingNumber <= 0)
                return 0;
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return 0;
            try
            {
                // If the child already has a row and has not checked out, the stored code and
                // check-in time stay. If the child had checked out, the new code and a fresh
                // check-in time replace them. MySQL applies these assignments left to right, so
                // checked_out_at is cleared last, after both IF tests have seen its old value. For
                // example, a child holding 12 who is passed 30 keeps 12 while still in, and gets
                // 30 after a check-out.
                using (MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_attendance (session_id, child_id, group_id, matching_number, checked_in_at) VALUES (@session, @child, @group, @number, NOW()) ON DUPLICATE KEY UPDATE matching_number = IF(checked_out_at IS NULL, matching_number, VALUES(matching_number)), checked_in_at = IF(checked_out_at IS NULL, checked_in_at, NOW()), checked_out_at = NULL;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@session", sessionId);
                    cmd.Parameters.AddWithValue("@child", childId);
                    // A groupId of zero or less is stored as NULL on the attendance row.
                    cmd.Parameters.AddWithValue("@group", groupId > 0 ? (object)groupId : DBNull.Value);
                    cmd.Parameters.AddWithValue("@number", matchingNumber);
                    cmd.ExecuteNonQuery();
                    // The stored code is read back and returned, so a child who was already checked
                    // in reports the code the row kept rather than the passed number.
                    using (MySqlCommand read = new MySqlCommand("SELECT matching_number FROM vbs_attendance WHERE session_id=@session AND child_id=@child;", MelronorConnection))
                    {
                        read.Parameters.AddWithValue("@session", sessionId);
                        read.Parameters.AddWithValue("@child", childId);
                        object value = read.ExecuteScalar();
                        // Falls back to the passed number only if the read finds no row or a NULL
                        // code.
                        return value != null && value != DBNull.Value ? Convert.ToInt32(value) : matchingNumber;
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS child could not be checked in.", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Returns true only when an open check-in was closed.
        /// </summary>
        public bool CheckOutVbsChild(int sessionId, int childId)
        {
            if (sessionId <= 0 || childId <= 0)
                return false;
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return false;
            try
            {
                using MySqlCommand cmd = new MySqlCommand("UPDATE vbs_attendance SET checked_out_at=NOW() WHERE session_id=@session AND child_id=@child AND checked_out_at IS NULL;", MelronorConnection);
                cmd.Parameters.AddWithValue("@session", sessionId);
                cmd.Parameters.AddWithValue("@child", childId);
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("A VBS child could not be checked out.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Code tags already in use in one session.</summary>
        public List<int> VbsTagsInUse(int sessionId)
        {
            List<int> used = new List<int>();
            // Without a valid session id the result is an empty list.
            if (sessionId <= 0)
                return used;
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return used;
            try
            {
                using (MySqlCommand cmd = new MySqlCommand("SELECT matching_number FROM vbs_attendance WHERE session_id=@session;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@session", sessionId);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        used.Add(reader.GetInt32(0));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("VBS security codes could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return used;
        }

        /// <summary>Attendance counts per day and group.</summary>
        public List<(DateTime Day, string GroupName, int Children)> VbsAttendanceCounts(int eventId)
        {
            List<(DateTime Day, string GroupName)> counted = new List<(DateTime Day, string GroupName)>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
                return new List<(DateTime, string, int)>();
            try
            {
                // Rows are tied to the event through their session, so attendance from any day of
                // the event is included.
                using (MySqlCommand cmd = new MySqlCommand("SELECT DATE(a.checked_in_at), IFNULL(g.group_name, '') FROM vbs_attendance a INNER JOIN vbs_sessions s ON s.session_id = a.session_id INNER JOIN vbs_children c ON c.child_id = a.child_id LEFT JOIN vbs_groups g ON g.group_id = c.group_id WHERE s.event_id=@event;", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@event", eventId);
                    using MySqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        counted.Add((reader.GetDateTime(0), reader.IsDBNull(1) ? string.Empty : reader.GetString(1)));
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("VBS attendance could not be counted.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            // Blank group names are shown as "Group". Rows are grouped by the exact (day, name)
            // pair and sorted by day, then by name ignoring case. For example, two rows on day 1
            // for "Lions" and one with no group give (day 1, Group, 1) and (day 1, Lions, 2).
            // "lions" and "Lions" are still counted as separate groups, because grouping is
            // case-sensitive.
            return counted.Select(row => (Day: row.Day.Date, GroupName: string.IsNullOrWhiteSpace(row.GroupName) ? "Group" : row.GroupName)).GroupBy(row => row).Select(group => (group.Key.Day, group.Key.GroupName, group.Count())).OrderBy(row => row.Day).ThenBy(row => row.GroupName, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Uses MelronorConnection without opening it, so the caller must already hold an open
        /// connection and a saved registration id. Exceptions are not caught here; they reach the
        /// caller.
        /// </summary>
        private void InsertChildrenAndPickups(VbsRegistrationDraft draft, int registrationId)
        {
            foreach (VbsChildDraft child in draft.Children)
            {
                using (MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_children (registration_id, event_id, group_id, person_id, first_name, last_name, birth_date, grade_text, allergies, medical_notes, shirt_size, photo_permission, placement) VALUES (@reg, @event, @group, @person, @first, @last, @birth, @grade, @allergies, @medical, @shirt, @photo, @placement);", MelronorConnection))
                {
                    cmd.Parameters.AddWithValue("@reg", registrationId);
                    cmd.Parameters.AddWithValue("@event", draft.EventId);
                    cmd.Parameters.AddWithValue("@group", child.GroupId > 0 ? (object)child.GroupId : DBNull.Value);
                    cmd.Parameters.AddWithValue("@person", child.PersonId > 0 ? (object)child.PersonId : DBNull.Value);
                    cmd.Parameters.AddWithValue("@first", Cut(child.FirstName, 80));
                    cmd.Parameters.AddWithValue("@last", Cut(child.LastName, 80));
                    cmd.Parameters.AddWithValue("@birth", child.BirthDate.HasValue ? (object)child.BirthDate.Value.Date : DBNull.Value);
                    cmd.Parameters.AddWithValue("@grade", Cut(child.Grade, 40));
                    cmd.Parameters.AddWithValue("@allergies", Cut(child.Allergies, 500));
                    cmd.Parameters.AddWithValue("@medical", Cut(child.MedicalNotes, 500));
                    cmd.Parameters.AddWithValue("@shirt", Cut(child.ShirtSize, 20));
                    // Only an explicit false stores 0. Any other value stores 1.
                    cmd.Parameters.AddWithValue("@photo", child.PhotoPermission != false ? 1 : 0);
                    cmd.Parameters.AddWithValue("@placement", Cut(child.Placement, 20));
                    cmd.ExecuteNonQuery();
                    // The generated child_id is written back into each draft child, so the caller
                    // can use the ids after the insert.
                    child.ChildId = (int)cmd.LastInsertedId;
                }
            }
            // Blank or whitespace-only pickup names are skipped. Repeated names are inserted once
            // per occurrence.
            foreach (string name in draft.Pickups)
            {
                if (string.IsNullOrWhiteSpace(name))
                    continue;
                using MySqlCommand cmd = new MySqlCommand("INSERT INTO vbs_pickups (registration_id, person_name) VALUES (@reg, @name);", MelronorConnection);
                cmd.Parameters.AddWithValue("@reg", registrationId);
                cmd.Parameters.AddWithValue("@name", Cut(name, 200));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
