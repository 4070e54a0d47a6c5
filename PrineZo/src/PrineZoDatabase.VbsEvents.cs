/*
 * Keeps the VBS data in MySQL: it creates the VBS tables on demand, saves events together with
 * their groups, stores registrations, and reads events and registrations back with their groups,
 * children and pickups attached. Each public method calls EnsureVbsSchema first, opens the shared
 * MelronorConnection through ConnectToMySqlDatabase, and runs parameterised commands. Every method
 * except EnsureVbsSchema then disconnects in a finally block. Failures are logged through
 * SimpleFileLogger and become a neutral result: 0, false, an empty or partly filled list, or no
 * change. List reads load the parent rows first and then attach child rows by id through
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using MySqlConnector;

namespace PrineZo
{
    public partial class PrineZoDatabase
    {
        /// <summary>
        /// Sends one CREATE TABLE IF NOT EXISTS per table, so a table that already exists is left
        /// exactly as it is. A column added to one of these statements will not reach a database
        /// where that table was created earlier. If the connection fails, the method returns
        /// without doing anything. It does not call DisconnectFromMySqlDatabase itself, and every
        /// caller here connects again right after it.
        /// </summary>
        public void EnsureVbsSchema()
        {
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                // Money is held in whole cents as INT, and fee_enabled is a 0/1 flag.
                // copied_from_id and church_event_id may be NULL; ListVbsEvents reads a NULL as 0.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_events (" +
                    "event_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "kind VARCHAR(20) NOT NULL," +
                    "event_name VARCHAR(150) NOT NULL," +
                    "start_date DATE NOT NULL," +
                    "end_date DATE NOT NULL," +
                    "daily_start TIME NOT NULL," +
                    "daily_end TIME NOT NULL," +
                    "location VARCHAR(200) NOT NULL," +
                    "fee_enabled TINYINT NOT NULL DEFAULT 0," +
                    "fee_cents INT NOT NULL DEFAULT 0," +
                    "family_max_cents INT NOT NULL DEFAULT 0," +
                    "copied_from_id INT NULL," +
                    "church_event_id INT NULL," +
                    "created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);",
                    MelronorConnection));
                // sort_order is not set by callers. SaveVbsEvent writes each group's position in
                // the draft list here, and ListVbsEvents sorts on it.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_groups (" +
                    "group_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "event_id INT NOT NULL," +
                    "group_name VARCHAR(80) NOT NULL," +
                    "grade_or_age VARCHAR(40) NOT NULL," +
                    "capacity INT NOT NULL," +
                    "sort_order INT NOT NULL DEFAULT 0," +
                    "KEY idx_vbs_groups_event (event_id));",
                    MelronorConnection));
                // status starts as 'Pending'. mail_identity is unique but nullable, and MySQL
                // allows any number of NULLs under a unique key. InsertVbsRegistration stores NULL
                // when there is no identity, so rows without one never collide; two empty strings
                // would.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_registrations (" +
                    "registration_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "event_id INT NOT NULL," +
                    "status VARCHAR(20) NOT NULL DEFAULT 'Pending'," +
                    "source VARCHAR(20) NOT NULL," +
                    "household_id INT NULL," +
                    "parent_person_id INT NULL," +
                    "parent_name VARCHAR(200) NOT NULL," +
                    "parent_email VARCHAR(254) NOT NULL," +
                    "parent_phone VARCHAR(50) NOT NULL," +
                    "emergency_name VARCHAR(200) NOT NULL," +
                    "emergency_phone VARCHAR(50) NOT NULL," +
                    "new_family TINYINT NOT NULL DEFAULT 0," +
                    "fee_cents INT NOT NULL DEFAULT 0," +
                    "paid_cents INT NOT NULL DEFAULT 0," +
                    "pay_method VARCHAR(20) NOT NULL DEFAULT ''," +
                    "pay_token VARCHAR(64) NOT NULL DEFAULT ''," +
                    "mail_identity VARCHAR(255) NULL," +
                    "created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP," +
                    "UNIQUE KEY uq_vbs_mail (mail_identity)," +
                    "KEY idx_vbs_reg_event (event_id));",
                    MelronorConnection));
                // Each child row holds event_id as well as registration_id. ListVbsRegistrations
                // and the group clean-up in SaveVbsEvent filter children on this column directly.
                // placement starts as 'Registered', and VbsEnrollment counts only children with
                // that value.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_children (" +
                    "child_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "registration_id INT NOT NULL," +
                    "event_id INT NOT NULL," +
                    "group_id INT NULL," +
                    "person_id INT NULL," +
                    "first_name VARCHAR(80) NOT NULL," +
                    "last_name VARCHAR(80) NOT NULL," +
                    "birth_date DATE NULL," +
                    "grade_text VARCHAR(40) NOT NULL DEFAULT ''," +
                    "allergies VARCHAR(500) NOT NULL DEFAULT ''," +
                    "medical_notes VARCHAR(500) NOT NULL DEFAULT ''," +
                    "shirt_size VARCHAR(20) NOT NULL DEFAULT ''," +
                    "photo_permission TINYINT NOT NULL DEFAULT 0," +
                    "placement VARCHAR(20) NOT NULL DEFAULT 'Registered'," +
                    "KEY idx_vbs_child_reg (registration_id)," +
                    "KEY idx_vbs_child_event (event_id));",
                    MelronorConnection));
                // Pickup rows hold just a name and a registration id. They are tied to an event
                // only by joining to vbs_registrations.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_pickups (" +
                    "pickup_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "registration_id INT NOT NULL," +
                    "person_name VARCHAR(200) NOT NULL," +
                    "KEY idx_vbs_pickup_reg (registration_id));",
                    MelronorConnection));
                // Like registrations, volunteers carry a nullable unique mail_identity, so a given
                // non-NULL identity can appear on only one volunteer row.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_volunteers (" +
                    "volunteer_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "event_id INT NOT NULL," +
                    "person_id INT NULL," +
                    "volunteer_name VARCHAR(200) NOT NULL," +
                    "email VARCHAR(254) NOT NULL DEFAULT ''," +
                    "phone VARCHAR(50) NOT NULL DEFAULT ''," +
                    "role_code VARCHAR(40) NOT NULL," +
                    "mail_identity VARCHAR(255) NULL," +
                    "UNIQUE KEY uq_vbs_vol_mail (mail_identity)," +
                    "KEY idx_vbs_vol_event (event_id));",
                    MelronorConnection));
                // The unique key on (volunteer_id, serve_date) allows one assignment per volunteer
                // per day. A second insert for the same volunteer and date fails with a
                // duplicate-key error.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_assignments (" +
                    "assignment_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "event_id INT NOT NULL," +
                    "volunteer_id INT NOT NULL," +
                    "serve_date DATE NOT NULL," +
                    "role_code VARCHAR(40) NOT NULL," +
                    "reminded_at DATETIME NULL," +
                    "UNIQUE KEY uq_vbs_assign_day (volunteer_id, serve_date)," +
                    "KEY idx_vbs_assign_event (event_id));",
                    MelronorConnection));
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_blocks (" +
                    "block_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "event_id INT NOT NULL," +
                    "group_id INT NOT NULL," +
                    "block_date DATE NOT NULL," +
                    "start_time TIME NOT NULL," +
                    "end_time TIME NOT NULL," +
                    "room_name VARCHAR(120) NOT NULL DEFAULT ''," +
                    "facility_id INT NULL," +
                    "teacher_name VARCHAR(200) NOT NULL DEFAULT ''," +
                    "teacher_person_id INT NULL," +
                    "KEY idx_vbs_block_event (event_id));",
                    MelronorConnection));
                // The unique key on (event_id, session_date) allows at most one session row per
                // event per calendar day.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_sessions (" +
                    "session_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "event_id INT NOT NULL," +
                    "session_date DATE NOT NULL," +
                    "UNIQUE KEY uq_vbs_session (event_id, session_date));",
                    MelronorConnection));
                // The unique key on (session_id, child_id) allows one attendance row per child per
                // session. checked_out_at stays NULL until a check-out is written.
                TryEnsureTable(new MySqlCommand(
                    "CREATE TABLE IF NOT EXISTS vbs_attendance (" +
                    "attendance_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY," +
                    "session_id INT NOT NULL," +
                    "child_id INT NOT NULL," +
                    "group_id INT NULL," +
                    "matching_number INT NOT NULL," +
                    "checked_in_at DATETIME NOT NULL," +
                    "checked_out_at DATETIME NULL," +
                    "UNIQUE KEY uq_vbs_attend (session_id, child_id));",
                    MelronorConnection));
            }
            catch (Exception exception)
            {
                // An exception that reaches this point skips every statement after the failing one
                // and is only logged. Callers carry on regardless, because this method returns
                // nothing.
                SimpleFileLogger.LogError("VBS tables could not be created.", exception);
            }
        }

        /// <summary>
        /// Inserts the event when draft.EventId is 0 or less and updates it otherwise. It then
        /// updates or inserts each draft group and deletes the event's groups that are missing from
        /// the draft. Returns the event id, or 0 on any failure. The new event id and any new group
        /// ids are written back into the draft objects.
        /// </summary>
        public int SaveVbsEvent(VbsEventDraft draft)
        {
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                // An id of 0 or less marks a draft that has never been saved. Any positive id is
                // treated as an existing row, even if no row has that id.
                int eventId = draft.EventId;
                if (eventId <= 0)
                {
                    using (MySqlCommand insert = new MySqlCommand(
                        "INSERT INTO vbs_events (kind, event_name, start_date, end_date, daily_start, daily_end, location, fee_enabled, fee_cents, family_max_cents, copied_from_id, church_event_id) " +
                        "VALUES (@kind, @name, @start, @end, @dailyStart, @dailyEnd, @location, @feeOn, @fee, @max, @copied, @church);",
                        MelronorConnection))
                    {
                        BindEvent(insert, draft);
                        insert.ExecuteNonQuery();
                        // LastInsertedId is a long, and the cast assumes the AUTO_INCREMENT value
                        // fits in an int.
                        eventId = (int)insert.LastInsertedId;
                    }
                }
                else
                {
                    using (MySqlCommand update = new MySqlCommand(
                        "UPDATE vbs_events SET kind=@kind, event_name=@name, start_date=@start, end_date=@end, daily_start=@dailyStart, daily_end=@dailyEnd, " +
                        "location=@location, fee_enabled=@feeOn, fee_cents=@fee, family_max_cents=@max, copied_from_id=@copied, church_event_id=@church WHERE event_id=@id;",
                        MelronorConnection))
                    {
                        BindEvent(update, draft);
                        // @id is added after BindEvent because the INSERT statement above has no
                        // @id placeholder, while the UPDATE needs it.
                        update.Parameters.AddWithValue("@id", eventId);
                        update.ExecuteNonQuery();
                    }
                }

                // keptGroups collects the id of every group in the draft, old and new. The delete
                // below uses it to find groups that were dropped from the draft.
                List<int> keptGroups = new List<int>();
                // order follows the position in draft.Groups and becomes sort_order. For drafts [A
                // (id 5), B (new)], A gets 0 and B gets 1, so ListVbsEvents returns A before B.
                int order = 0;
                foreach (VbsGroupDraft group in draft.Groups)
                {
                    if (group.GroupId > 0)
                    {
                        // The WHERE clause also matches on event_id. A GroupId that belongs to
                        // another event therefore updates nothing, yet it is still added to
                        // keptGroups.
                        using (MySqlCommand update = new MySqlCommand(
                            "UPDATE vbs_groups SET group_name=@name, grade_or_age=@grade, capacity=@capacity, sort_order=@sort WHERE group_id=@id AND event_id=@event;",
                            MelronorConnection))
                        {
                            update.Parameters.AddWithValue("@name", Cut(group.Name, 80));
                            update.Parameters.AddWithValue("@grade", Cut(group.GradeOrAge, 40));
                            update.Parameters.AddWithValue("@capacity", group.Capacity);
                            update.Parameters.AddWithValue("@sort", order);
                            update.Parameters.AddWithValue("@id", group.GroupId);
                            update.Parameters.AddWithValue("@event", eventId);
                            update.ExecuteNonQuery();
                            keptGroups.Add(group.GroupId);
                        }
                    }
                    else
                    {
                        using (MySqlCommand insert = new MySqlCommand(
                            "INSERT INTO vbs_groups (event_id, group_name, grade_or_age, capacity, sort_order) VALUES (@event, @name, @grade, @capacity, @sort);",
                            MelronorConnection))
                        {
                            insert.Parameters.AddWithValue("@event", eventId);
                            insert.Parameters.AddWithValue("@name", Cut(group.Name, 80));
                            insert.Parameters.AddWithValue("@grade", Cut(group.GradeOrAge, 40));
                            insert.Parameters.AddWithValue("@capacity", group.Capacity);
                            insert.Parameters.AddWithValue("@sort", order);
                            insert.ExecuteNonQuery();
                            int newId = (int)insert.LastInsertedId;
                            // The new id is written back into the group draft, so saving the same
                            // draft again updates this row instead of inserting a duplicate.
                            group.GroupId = newId;
                            keptGroups.Add(newId);
                        }
                    }

                    order++;
                }

                // An empty draft list needs its own statement because "NOT IN ()" with no ids is
                // not valid SQL. This statement deletes every group of the event except those
                // still referenced by a child.
                if (keptGroups.Count == 0)
                {
                    using (MySqlCommand remove = new MySqlCommand(
                        "DELETE FROM vbs_groups WHERE event_id=@event AND group_id NOT IN (SELECT group_id FROM vbs_children WHERE event_id=@event AND group_id IS NOT NULL);",
                        MelronorConnection))
                    {
                        remove.Parameters.AddWithValue("@event", eventId);
                        remove.ExecuteNonQuery();
                    }
                }
                else
                {
                    // The ids are ints taken from the database or the draft, joined into a literal
                    // list; ids 5 and 9 give "5,9".
                    string idList = string.Join<int>(",", keptGroups);
                    // A group is deleted only when it is both missing from the draft and not
                    // referenced by any child of this event. If group 7 was dropped from the draft
                    // but a child is still placed in it, group 7 stays and appears again in
                    // ListVbsEvents.
                    using (MySqlCommand remove = new MySqlCommand(
                        "DELETE FROM vbs_groups WHERE event_id=@event AND group_id NOT IN (" + idList + ") AND group_id NOT IN (SELECT group_id FROM vbs_children WHERE event_id=@event AND group_id IS NOT NULL);",
                        MelronorConnection))
                    {
                        remove.Parameters.AddWithValue("@event", eventId);
                        remove.ExecuteNonQuery();
                    }
                }

                draft.EventId = eventId;
                return eventId;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS event could not be saved.", exception);
                // On failure draft.EventId is left unchanged. Group drafts handled before the
                // failure may already hold their new ids.
                return 0;
            }
            finally
            {
                // This finally block also runs after the return statements above, so the
                // connection is closed on every path once it has been opened.
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Sets or overwrites the link between an event and a church-calendar entry. Ids of 0 or
        /// less are ignored. An eventId that matches no row changes nothing and raises no error.
        /// </summary>
        public void SetVbsChurchEvent(int eventId, int churchEventId)
        {
            if (eventId <= 0 || churchEventId <= 0)
            {
                return;
            }

            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (MySqlCommand update = new MySqlCommand(
                    "UPDATE vbs_events SET church_event_id=@church WHERE event_id=@id;",
                    MelronorConnection))
                {
                    update.Parameters.AddWithValue("@church", churchEventId);
                    update.Parameters.AddWithValue("@id", eventId);
                    update.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS event could not be linked to the church calendar.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Runs two queries: all events, newest start_date first with ties broken by higher
        /// event_id, and then every group of every event in sort order. Groups are bucketed by
        /// event id and attached to their events. If the second query fails, the events are still
        /// returned, but no group lists are attached. Events with no group rows keep their Groups
        /// value untouched.
        /// </summary>
        public List<VbsEventDraft> ListVbsEvents()
        {
            List<VbsEventDraft> result = new List<VbsEventDraft>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                // IFNULL turns a NULL link into 0, which matches the "0 or less means none" checks
                // used elsewhere and keeps the column readable as an int.
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT event_id, kind, event_name, start_date, end_date, daily_start, daily_end, location, fee_enabled, fee_cents, family_max_cents, IFNULL(copied_from_id, 0), IFNULL(church_event_id, 0) " +
                    "FROM vbs_events ORDER BY start_date DESC, event_id DESC;",
                    MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(ReadEvent(reader));
                        }
                    }
                }

                Dictionary<int, List<VbsGroupDraft>> groupsByEvent = new Dictionary<int, List<VbsGroupDraft>>();
                // This query reads groups for all events, not only the listed ones. Groups whose
                // event_id matches no event stay in the dictionary unused.
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT group_id, event_id, group_name, grade_or_age, capacity FROM vbs_groups ORDER BY sort_order, group_id;",
                    MelronorConnection))
                {
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // For rows (group 3, event 1), (group 4, event 2) and (group 5, event
                            // 1), the buckets end up as 1 → [3, 5] and 2 → [4], keeping the sort
                            // order.
                            int eventId = reader.GetInt32(1);
                            List<VbsGroupDraft> list;
                            if (!groupsByEvent.TryGetValue(eventId, out list))
                            {
                                list = new List<VbsGroupDraft>();
                                groupsByEvent[eventId] = list;
                            }

                            list.Add(new VbsGroupDraft
                            {
                                GroupId = reader.GetInt32(0),
                                Name = reader.GetString(2),
                                GradeOrAge = reader.GetString(3),
                                Capacity = reader.GetInt32(4)
                            });
                        }
                    }
                }

                foreach (VbsEventDraft item in result)
                {
                    List<VbsGroupDraft> attached;
                    if (groupsByEvent.TryGetValue(item.EventId, out attached))
                    {
                        item.Groups = attached;
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("VBS events could not be read.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Loads the full event list, with both queries, and scans it for the id. Returns null both
        /// when no event has that id and when the read failed.
        /// </summary>
        public VbsEventDraft GetVbsEvent(int eventId)
        {
            List<VbsEventDraft> all = ListVbsEvents();
            foreach (VbsEventDraft item in all)
            {
                if (item.EventId == eventId)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts children per group for one event. A child counts only if its registration is not
        /// 'Declined', its placement is 'Registered' and it has a group. Groups with no such
        /// children do not appear in the dictionary, so a missing key means zero. The event filter
        /// uses the registration's event_id, not the child's.
        /// </summary>
        public Dictionary<int, int> VbsEnrollment(int eventId)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT c.group_id, COUNT(*) FROM vbs_children c INNER JOIN vbs_registrations r ON r.registration_id = c.registration_id " +
                    "WHERE r.event_id=@event AND r.status<>'Declined' AND c.placement='Registered' AND c.group_id IS NOT NULL GROUP BY c.group_id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@event", eventId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                            {
                                // MySQL returns COUNT(*) as BIGINT, so the value is converted
                                // rather than read with GetInt32. Two counted children in group 3
                                // give result[3] = 2.
                                result[reader.GetInt32(0)] = Convert.ToInt32(reader.GetValue(1), CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("VBS enrollment could not be read.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Returns true only when a row with this id was found. A false result may also mean the id
        /// was 0 or less, the connection failed, or the query threw, so it does not prove the row
        /// is absent.
        /// </summary>
        public bool VbsRegistrationExists(int registrationId)
        {
            if (registrationId <= 0)
            {
                return false;
            }

            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT COUNT(*) FROM vbs_registrations WHERE registration_id=@id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", registrationId);
                    int count = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                    return count > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS registration could not be checked.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// The identity is trimmed, and a blank identity returns false without a query. The value
        /// is compared after the same Cut(…, 255) that InsertVbsRegistration and RememberVbsMail
        /// apply before storing, so the stored form and the looked-up form match. Only
        /// vbs_registrations is searched, not vbs_volunteers.
        /// </summary>
        public bool VbsMailExists(string identity)
        {
            string clean = (identity ?? string.Empty).Trim();
            if (clean.Length == 0)
            {
                return false;
            }

            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return false;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT COUNT(*) FROM vbs_registrations WHERE mail_identity=@id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", Cut(clean, 255));
                    int count = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                    return count > 0;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS mail identity could not be checked.", exception);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Writes a mail identity onto a registration only if its mail_identity is still NULL or
        /// empty, so the first identity stored is kept and later calls change nothing. If another
        /// registration already holds the same identity, the unique key makes the UPDATE fail, and
        /// the error is logged.
        /// </summary>
        public void RememberVbsMail(int registrationId, string identity)
        {
            string clean = (identity ?? string.Empty).Trim();
            if (registrationId <= 0 || clean.Length == 0)
            {
                return;
            }

            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (MySqlCommand update = new MySqlCommand(
                    "UPDATE vbs_registrations SET mail_identity=@mail WHERE registration_id=@id AND (mail_identity IS NULL OR mail_identity='');",
                    MelronorConnection))
                {
                    update.Parameters.AddWithValue("@mail", Cut(clean, 255));
                    update.Parameters.AddWithValue("@id", registrationId);
                    update.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS mail identity could not be saved.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Inserts the registration row and then calls InsertChildrenAndPickups on the same open
        /// connection. Returns the new id, or 0 on failure. If the child or pickup inserts throw,
        /// the result is 0 even though the registration row already exists and draft.RegistrationId
        /// is already set.
        /// </summary>
        public int InsertVbsRegistration(VbsRegistrationDraft draft, string identity)
        {
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return 0;
            }

            try
            {
                // The identity argument wins over draft.MailIdentity, and only a null argument
                // falls back to it. Passing "  x " stores "x". Passing null with a draft value "y"
                // stores "y". Passing "" stores NULL even when the draft has a value, because ??
                // does not treat an empty string as missing.
                string mail = (identity ?? draft.MailIdentity ?? string.Empty).Trim();
                using (MySqlCommand insert = new MySqlCommand(
                    "INSERT INTO vbs_registrations (event_id, status, source, household_id, parent_person_id, parent_name, parent_email, parent_phone, emergency_name, emergency_phone, new_family, fee_cents, paid_cents, pay_method, pay_token, mail_identity) " +
                    "VALUES (@event, @status, @source, @household, @person, @name, @email, @phone, @emergency, @emergencyPhone, @newFamily, @fee, @paid, @method, @token, @mail);",
                    MelronorConnection))
                {
                    insert.Parameters.AddWithValue("@event", draft.EventId);
                    insert.Parameters.AddWithValue("@status", Cut(draft.Status, 20));
                    insert.Parameters.AddWithValue("@source", Cut(draft.Source, 20));
                    // A household or person id of 0 or less is stored as NULL. The cast to object
                    // gives both branches of ?: a common type.
                    insert.Parameters.AddWithValue("@household", draft.HouseholdId > 0 ? draft.HouseholdId : (object)DBNull.Value);
                    insert.Parameters.AddWithValue("@person", draft.ParentPersonId > 0 ? draft.ParentPersonId : (object)DBNull.Value);
                    insert.Parameters.AddWithValue("@name", Cut(draft.ParentName, 200));
                    insert.Parameters.AddWithValue("@email", Cut(draft.ParentEmail, 254));
                    insert.Parameters.AddWithValue("@phone", Cut(draft.ParentPhone, 50));
                    insert.Parameters.AddWithValue("@emergency", Cut(draft.EmergencyName, 200));
                    insert.Parameters.AddWithValue("@emergencyPhone", Cut(draft.EmergencyPhone, 50));
                    insert.Parameters.AddWithValue("@newFamily", draft.NewFamily ? 1 : 0);
                    insert.Parameters.AddWithValue("@fee", draft.FeeCents);
                    insert.Parameters.AddWithValue("@paid", draft.PaidCents);
                    insert.Parameters.AddWithValue("@method", Cut(draft.PayMethod, 20));
                    insert.Parameters.AddWithValue("@token", Cut(draft.PayToken, 64));
                    // An empty identity is stored as NULL rather than "", so it cannot collide
                    // under the uq_vbs_mail unique key.
                    insert.Parameters.AddWithValue("@mail", mail.Length > 0 ? Cut(mail, 255) : (object)DBNull.Value);
                    insert.ExecuteNonQuery();
                    int registrationId = (int)insert.LastInsertedId;
                    draft.RegistrationId = registrationId;

                    InsertChildrenAndPickups(draft, registrationId);
                    return registrationId;
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS registration could not be saved.", exception);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Runs three queries for one event: registrations ordered by id, then children, then
        /// pickup names. Children and pickups are attached to their registrations through a
        /// dictionary keyed on registration_id. If a later query fails, the registrations read so
        /// far are returned with whatever children and pickups were already attached.
        /// </summary>
        public List<VbsRegistrationDraft> ListVbsRegistrations(int eventId)
        {
            List<VbsRegistrationDraft> result = new List<VbsRegistrationDraft>();
            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return result;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT registration_id, event_id, status, source, IFNULL(household_id, 0), IFNULL(parent_person_id, 0), parent_name, parent_email, parent_phone, emergency_name, emergency_phone, " +
                    "new_family, fee_cents, paid_cents, pay_method, pay_token, IFNULL(mail_identity, '') FROM vbs_registrations WHERE event_id=@event ORDER BY registration_id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@event", eventId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(new VbsRegistrationDraft
                            {
                                RegistrationId = reader.GetInt32(0),
                                EventId = reader.GetInt32(1),
                                Status = reader.GetString(2),
                                Source = reader.GetString(3),
                                HouseholdId = reader.GetInt32(4),
                                ParentPersonId = reader.GetInt32(5),
                                ParentName = reader.GetString(6),
                                ParentEmail = reader.GetString(7),
                                ParentPhone = reader.GetString(8),
                                EmergencyName = reader.GetString(9),
                                EmergencyPhone = reader.GetString(10),
                                NewFamily = reader.GetInt32(11) != 0,
                                FeeCents = reader.GetInt32(12),
                                PaidCents = reader.GetInt32(13),
                                PayMethod = reader.GetString(14),
                                PayToken = reader.GetString(15),
                                MailIdentity = reader.GetString(16)
                            });
                        }
                    }
                }

                // registration_id is the primary key, so ToDictionary cannot meet a duplicate key
                // here.
                Dictionary<int, VbsRegistrationDraft> lookup = result.ToDictionary(row => row.RegistrationId);

                // Children are filtered on their own event_id column. A NULL group_id or person_id
                // reads as 0, meaning unassigned, and a NULL birth_date becomes a null DateTime?.
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT child_id, registration_id, IFNULL(group_id, 0), IFNULL(person_id, 0), first_name, last_name, birth_date, grade_text, allergies, medical_notes, shirt_size, photo_permission, placement " +
                    "FROM vbs_children WHERE event_id=@event ORDER BY child_id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@event", eventId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int registrationId = reader.GetInt32(1);
                            VbsRegistrationDraft target;
                            // A child whose event_id matches this event but whose registration
                            // belongs to another event finds no entry in the dictionary and is
                            // skipped.
                            if (lookup.TryGetValue(registrationId, out target))
                            {
                                target.Children.Add(new VbsChildDraft
                                {
                                    ChildId = reader.GetInt32(0),
                                    GroupId = reader.GetInt32(2),
                                    PersonId = reader.GetInt32(3),
                                    FirstName = reader.GetString(4),
                                    LastName = reader.GetString(5),
                                    BirthDate = reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6),
                                    Grade = reader.GetString(7),
                                    Allergies = reader.GetString(8),
                                    MedicalNotes = reader.GetString(9),
                                    ShirtSize = reader.GetString(10),
                                    PhotoPermission = reader.GetInt32(11) != 0,
                                    Placement = reader.GetString(12)
                                });
                            }
                        }
                    }
                }

                // Pickups have no event_id column of their own, so the join to vbs_registrations
                // filters them by event. Names keep the order in which they were inserted.
                using (MySqlCommand command = new MySqlCommand(
                    "SELECT p.registration_id, p.person_name FROM vbs_pickups p INNER JOIN vbs_registrations r ON r.registration_id = p.registration_id WHERE r.event_id=@event ORDER BY p.pickup_id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@event", eventId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            VbsRegistrationDraft target;
                            if (lookup.TryGetValue(reader.GetInt32(0), out target))
                            {
                                target.Pickups.Add(reader.GetString(1));
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("VBS registrations could not be read.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }

            return result;
        }

        /// <summary>
        /// Overwrites the status with any text given, without checking it. Setting 'Declined'
        /// removes the registration's children from VbsEnrollment counts. A registrationId of 0 or
        /// less is ignored.
        /// </summary>
        public void SetVbsRegistrationStatus(int registrationId, string status)
        {
            if (registrationId <= 0)
            {
                return;
            }

            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE vbs_registrations SET status=@status WHERE registration_id=@id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@status", Cut(status, 20));
                    command.Parameters.AddWithValue("@id", registrationId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS registration status could not be saved.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Replaces the amount paid rather than adding to it, and leaves fee_cents unchanged. A
        /// negative amount is stored as 0: calling with -500 and "cash" sets paid_cents to 0 and
        /// pay_method to "cash". A registrationId of 0 or less is ignored.
        /// </summary>
        public void SetVbsPayment(int registrationId, int paidCents, string method)
        {
            if (registrationId <= 0)
            {
                return;
            }

            EnsureVbsSchema();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                return;
            }

            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE vbs_registrations SET paid_cents=@paid, pay_method=@method WHERE registration_id=@id;",
                    MelronorConnection))
                {
                    command.Parameters.AddWithValue("@paid", paidCents < 0 ? 0 : paidCents);
                    command.Parameters.AddWithValue("@method", Cut(method, 20));
                    command.Parameters.AddWithValue("@id", registrationId);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("A VBS fee could not be updated.", exception);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }
    }
}
