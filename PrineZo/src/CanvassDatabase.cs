/*
 * Holds the MySQL schema and data access for neighborhood canvassing: mapped areas with bounding
 * edges, the streets and stops imported from OverpassStop lists, teams and their members, recorded
 * visits, prospects, printed walk sheets and an unconfirmed-people list. Ensure creates the main
 * tables once per instance. It also probes whether canvass_stops has outreach_steps and stores the
 * answer in a static flag, which several queries read to choose between that column and a
 * placeholder. Nearly every public method follows one pattern: validate ids, call Ensure or
 * EnsureUnconfirmedTable, connect, run parameterized commands on MelronorConnection, log failures
 * and return an empty or failing value, then disconnect in finally. EnsureStreet, ReadIds and
 * EnsureFollowUpColumns open no connection of their own and run on the one their caller has
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using MySqlConnector;

namespace PrineZo
{
    /// <summary>
    /// MySQL tables and lookup methods for the OpenStreetMap neighborhood walking planner.
    /// </summary>
    public class CanvassDatabase : PrineZoDatabase
    {
        /// <summary>
        /// Through Instance every caller shares one object, and so also shares its _ready and
        /// _unconfirmedReadyFor caches.
        /// </summary>
        public static CanvassDatabase Instance => TheInstance;
        private static readonly CanvassDatabase TheInstance = new CanvassDatabase();

        /// <summary>
        /// Static and false until Ensure's probe finds the column. While it is false, SaveOutreach
        /// refuses to write, and the list queries select NULL or an empty string instead of
        /// outreach_steps.
        /// </summary>
        private static bool _hasOutreachColumn;

        /// <summary>
        /// The edges are stored as DECIMAL(9,6) degrees, filled by BindArea from the bounds that
        /// CanvassBoundary.TryParse produced; the raw boundary text is kept alongside them.
        /// </summary>
        public const string CreateAreasSql = @"
            CREATE TABLE IF NOT EXISTS canvass_areas (
                area_id INT AUTO_INCREMENT PRIMARY KEY,
                area_name VARCHAR(200) NOT NULL,
                boundary_text VARCHAR(2000) NULL,
                south_edge DECIMAL(9,6) NULL,
                west_edge DECIMAL(9,6) NULL,
                north_edge DECIMAL(9,6) NULL,
                east_edge DECIMAL(9,6) NULL,
                active TINYINT(1) NOT NULL DEFAULT 1,
                created_at DATETIME NOT NULL
            )";

        /// <summary>
        /// The unique (area_id, street_name) key is what lets EnsureStreet insert a street or find
        /// the existing one by name; class_id and notification_id are NULL when no class or group
        /// owns the street.
        /// </summary>
        public const string CreateStreetsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_streets (
                street_id INT AUTO_INCREMENT PRIMARY KEY,
                area_id INT NOT NULL,
                street_name VARCHAR(200) NOT NULL,
                class_id INT NULL,
                notification_id INT NULL,
                UNIQUE KEY uq_canvass_street (area_id, street_name)
            )";

        /// <summary>
        /// The unique osm_key lets AddStops re-import the same map objects without creating
        /// duplicate stops. do_not_return is set by RecordVisit and cleared only by
        /// AllowVisitAgain.
        /// </summary>
        public const string CreateStopsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_stops (
                stop_id INT AUTO_INCREMENT PRIMARY KEY,
                street_id INT NOT NULL,
                kind VARCHAR(20) NOT NULL,
                address_line VARCHAR(300) NOT NULL,
                place_name VARCHAR(200) NULL,
                latitude DECIMAL(9,6) NULL,
                longitude DECIMAL(9,6) NULL,
                osm_key VARCHAR(40) NULL,
                do_not_return TINYINT(1) NOT NULL DEFAULT 0,
                linked_person_id INT NULL,
                sort_order INT NOT NULL DEFAULT 0,
                UNIQUE KEY uq_canvass_osm (osm_key)
            )";

        public const string CreateTeamsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_teams (
                team_id INT AUTO_INCREMENT PRIMARY KEY,
                class_id INT NULL,
                notification_id INT NULL,
                team_name VARCHAR(200) NOT NULL,
                serving_team_id INT NULL
            )";

        /// <summary>
        /// The composite primary key allows a person only once per team, which AddTeamMember's
        /// INSERT IGNORE relies on.
        /// </summary>
        public const string CreateMembersSql = @"
            CREATE TABLE IF NOT EXISTS canvass_team_members (
                team_id INT NOT NULL,
                person_id INT NOT NULL,
                PRIMARY KEY (team_id, person_id)
            )";

        /// <summary>
        /// street_id alone is the primary key, so a street belongs to at most one team;
        /// GiveStreetToTeam's upsert moves it between teams.
        /// </summary>
        public const string CreateTeamStreetsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_team_streets (
                street_id INT NOT NULL,
                team_id INT NOT NULL,
                PRIMARY KEY (street_id)
            )";

        /// <summary>
        /// No column marks the latest visit; ListStops and ListSummaryFacts take the row with the
        /// highest visit_id for each stop.
        /// </summary>
        public const string CreateVisitsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_visits (
                visit_id INT AUTO_INCREMENT PRIMARY KEY,
                stop_id INT NOT NULL,
                team_id INT NULL,
                person_id INT NULL,
                visited_at DATETIME NOT NULL,
                result_code VARCHAR(32) NOT NULL,
                note_text VARCHAR(1000) NULL,
                prayer_request_id INT NULL,
                followup_id INT NULL
            )";

        /// <summary>
        /// The unique person_id allows at most one prospect row per person, which the upserts in
        /// SetProspectCategory and UpsertProspect depend on.
        /// </summary>
        public const string CreateProspectsSql = @"
            CREATE TABLE IF NOT EXISTS prospects (
                prospect_id INT AUTO_INCREMENT PRIMARY KEY,
                person_id INT NOT NULL,
                please_contact TINYINT(1) NOT NULL DEFAULT 0,
                interests VARCHAR(500) NULL,
                has_church_home TINYINT(1) NULL,
                people_in_home INT NULL,
                found_area_id INT NULL,
                found_team_id INT NULL,
                found_on DATETIME NULL,
                canvass_stop_id INT NULL,
                UNIQUE KEY uq_prospect_person (person_id)
            )";

        public const string CreateSheetsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_sheets (
                sheet_code VARCHAR(64) NOT NULL PRIMARY KEY,
                area_id INT NOT NULL,
                team_id INT NOT NULL,
                street_id INT NOT NULL,
                page_no INT NOT NULL,
                street_name VARCHAR(200) NOT NULL,
                created_at DATETIME NOT NULL
            )";

        /// <summary>
        /// Lines are keyed by sheet code and line number; RememberSheets deletes and renumbers them
        /// from 1 on each store.
        /// </summary>
        public const string CreateSheetStopsSql = @"
            CREATE TABLE IF NOT EXISTS canvass_sheet_stops (
                sheet_code VARCHAR(64) NOT NULL,
                line_no INT NOT NULL,
                stop_id INT NOT NULL,
                address_text VARCHAR(300) NOT NULL,
                place_name VARCHAR(200) NULL,
                do_not_return TINYINT(1) NOT NULL DEFAULT 0,
                class_id INT NOT NULL DEFAULT 0,
                group_id INT NOT NULL DEFAULT 0,
                PRIMARY KEY (sheet_code, line_no)
            )";

        /// <summary>
        /// This table is created by EnsureUnconfirmedTable, not by Ensure, and its readiness is
        /// tracked separately.
        /// </summary>
        public const string CreateUnconfirmedPeopleSql = @"
            CREATE TABLE IF NOT EXISTS unconfirmed_people (
                person_id INT NOT NULL PRIMARY KEY,
                marked_on DATETIME NULL,
                source VARCHAR(40) NULL
            )";

        /// <summary>
        /// Set only after every Ensure step succeeds, so a failed attempt is retried on the next
        /// call.
        /// </summary>
        private bool _ready;
        /// <summary>
        /// The connection setting for which unconfirmed_people was last ensured; empty until the
        /// first success.
        /// </summary>
        private string _unconfirmedReadyFor = string.Empty;

        public void Ensure()
        {
            // Fast path: once _ready is set, later calls neither reconnect nor recheck the schema.
            if (_ready) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                // IF NOT EXISTS in every statement makes rerunning this list harmless when an
                // earlier attempt stopped partway.
                foreach (string sql in new[] {
                    CreateAreasSql, CreateStreetsSql, CreateStopsSql, CreateTeamsSql,
                    CreateMembersSql, CreateTeamStreetsSql, CreateVisitsSql,
                    CreateProspectsSql, CreateSheetsSql, CreateSheetStopsSql })
                {
                    using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                        TryEnsureTable(command);
                }
                // Both column helpers use the already-open MelronorConnection, so they must run
                // here between connect and disconnect.
                EnsureFollowUpColumns();
                TryAddColumn(MelronorConnection, "canvass_stops", "outreach_steps", "VARCHAR(255) NULL");
                // The flag is read from information_schema rather than assumed from TryAddColumn,
                // so it reflects whether the column really exists in the current database.
                using (MySqlCommand probe = new MySqlCommand("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA=DATABASE() AND TABLE_NAME='canvass_stops' AND COLUMN_NAME='outreach_steps'", MelronorConnection))
                    _hasOutreachColumn = Convert.ToInt32(probe.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                // Reached only if nothing above threw; an exception leaves _ready false.
                _ready = true;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass tables were not created.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public List<CanvassAreaRow> ListAreas()
        {
            List<CanvassAreaRow> result = new List<CanvassAreaRow>();
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // Only active areas are listed, so areas retired by DeleteArea disappear here;
                // rows are ordered by name.
                using (MySqlCommand command = new MySqlCommand(@"SELECT area_id, area_name, boundary_text, south_edge, west_edge, north_edge, east_edge
                    FROM canvass_areas WHERE active <> 0 ORDER BY area_name", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                    while (reader.Read()) result.Add(ReadArea(reader));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass areas could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        public int SaveArea(int areaId, string name, string boundary)
        {
            // The trimmed name must be 1 to 200 characters, matching the VARCHAR(200) column;
            // otherwise 0 is returned without touching the database.
            string cleanName = (name ?? string.Empty).Trim();
            if (cleanName.Length == 0 || cleanName.Length > 200) return 0;
            CanvassBounds bounds;
            // An unparseable boundary also returns 0; the parsed bounds supply the four edge
            // columns.
            if (!CanvassBoundary.TryParse(boundary, out bounds)) return 0;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                // A positive id updates that area and returns the same id, because the
                // affected-row count is not checked.
                if (areaId > 0)
                {
                    using (MySqlCommand command = new MySqlCommand(@"UPDATE canvass_areas
                        SET area_name=@name, boundary_text=@text, south_edge=@s, west_edge=@w, north_edge=@n, east_edge=@e
                        WHERE area_id=@id", MelronorConnection))
                    {
                        BindArea(command, cleanName, boundary, bounds);
                        command.Parameters.AddWithValue("@id", areaId);
                        command.ExecuteNonQuery();
                        return areaId;
                    }
                }
                // New areas get created_at from the local clock, and their id comes from
                // LastInsertedId narrowed to int.
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_areas
                    (area_name, boundary_text, south_edge, west_edge, north_edge, east_edge, created_at)
                    VALUES (@name, @text, @s, @w, @n, @e, @now)", MelronorConnection))
                {
                    BindArea(command, cleanName, boundary, bounds);
                    command.Parameters.AddWithValue("@now", DateTime.Now);
                    command.ExecuteNonQuery();
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass area could not be saved. " + cleanName, ex);
                // 0 is the failure value for both update and insert, since real area ids are
                // positive auto-increment values.
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public List<CanvassStreetRow> ListStreets(int areaId)
        {
            List<CanvassStreetRow> result = new List<CanvassStreetRow>();
            // Non-positive area ids return an empty list before Ensure or a connection.
            if (areaId <= 0) return result;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // The owner name falls back from class name to group name to empty; a street with
                // only notification_id set shows its GroupName.
                using (MySqlCommand command = new MySqlCommand(@"SELECT s.street_id, s.area_id, s.street_name, IFNULL(s.class_id, 0), IFNULL(s.notification_id, 0),
                        IFNULL(c.class_name, IFNULL(g.GroupName, ''))
                      FROM canvass_streets s
                      LEFT JOIN sunday_school_classes c ON c.id = s.class_id
                      LEFT JOIN notification_groups g ON g.NotificationId = s.notification_id
                      WHERE s.area_id = @id
                      ORDER BY s.street_name", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", areaId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) result.Add(new CanvassStreetRow
                        {
                            StreetId = reader.GetInt32(0), AreaId = reader.GetInt32(1),
                            Name = reader.GetString(2), ClassId = reader.GetInt32(3),
                            GroupId = reader.GetInt32(4),
                            OwnerName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5)
                        });
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass streets could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        public int AddStops(int areaId, IReadOnlyList<OverpassStop> stops)
        {
            if (areaId <= 0 || stops == null || stops.Count == 0) return 0;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            int added = 0;
            try
            {
                // The cache lives for one call and is keyed case-insensitively on the raw street
                // text, so "Oak St" and "OAK ST" share the id of whichever was seen first.
                Dictionary<string, int> streetIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                foreach (OverpassStop stop in stops)
                {
                    // Stops without a street or an OSM key are skipped, because the street groups
                    // them and the key is what deduplicates them.
                    if (stop == null || string.IsNullOrWhiteSpace(stop.Street) || string.IsNullOrWhiteSpace(stop.OsmKey)) continue;
                    int streetId;
                    if (!streetIds.TryGetValue(stop.Street, out streetId))
                    {
                        // EnsureStreet receives the trimmed name and returns 0 when it cannot find
                        // the street afterwards; such stops are skipped and the id is not cached.
                        streetId = EnsureStreet(areaId, stop.Street.Trim());
                        if (streetId <= 0) continue;
                        streetIds[stop.Street] = streetId;
                    }
                    // On a duplicate osm_key the update assigns street_id to itself, so the stored
                    // stop, including its street, is left as it was.
                    using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_stops
                          (street_id, kind, address_line, place_name, latitude, longitude, osm_key, sort_order)
                          VALUES (@street, @kind, @address, @place, @lat, @lng, @osm, 0)
                          ON DUPLICATE KEY UPDATE street_id = street_id", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@street", streetId);
                        // Any kind other than exactly "business" is stored as "house".
                        command.Parameters.AddWithValue("@kind", stop.Kind == "business" ? "business" : "house");
                        command.Parameters.AddWithValue("@address", Trim(stop.Address, 300));
                        command.Parameters.AddWithValue("@place", Trim(stop.PlaceName, 200));
                        command.Parameters.AddWithValue("@lat", stop.Latitude);
                        command.Parameters.AddWithValue("@lng", stop.Longitude);
                        command.Parameters.AddWithValue("@osm", Trim(stop.OsmKey, 40));
                        // added counts only statements that report exactly one affected row.
                        if (command.ExecuteNonQuery() == 1) added++;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop; stops inserted before it stay stored, and the count
                // so far is returned.
                SimpleFileLogger.LogWarning("OpenStreetMap doors could not be saved for area " + areaId.ToString(CultureInfo.InvariantCulture) + ".", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return added;
        }

        /// <summary>
        /// Sets the class or group that owns one street. Streets are assigned one at a time
        /// by the leader; nothing is matched implicitly.
        /// </summary>
        public bool AssignStreet(int streetId, int classId, int groupId)
        {
            // CanvassPrivacy.TryAssign must accept the class and group pair before anything is
            // written.
            if (streetId <= 0 || !CanvassPrivacy.TryAssign(classId, groupId)) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE canvass_streets SET class_id=@class, notification_id=@group WHERE street_id=@id", MelronorConnection))
                {
                    // Non-positive class or group ids are stored as NULL, so passing 0 for both
                    // clears the street's owner.
                    command.Parameters.AddWithValue("@class", classId > 0 ? (object)classId : DBNull.Value);
                    command.Parameters.AddWithValue("@group", groupId > 0 ? (object)groupId : DBNull.Value);
                    command.Parameters.AddWithValue("@id", streetId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap street assignment could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public List<CanvassStopRow> ListStopsForArea(int areaId)
        {
            // Area listings pass includeNotes false, so Note is always empty for them; the class,
            // group and team listings include the latest visit note.
            return ListStops("s.area_id = @id", areaId, false);
        }
        public List<CanvassStopRow> ListStopsForClass(int classId)
        {
            return ListStops("s.class_id = @id", classId, true);
        }
        public List<CanvassStopRow> ListStopsForGroup(int groupId)
        {
            return ListStops("s.notification_id = @id", groupId, true);
        }
        public List<CanvassStopRow> ListStopsForTeam(int teamId)
        {
            // ts comes from the LEFT JOIN on canvass_team_streets, so only streets given to this
            // team match.
            return ListStops("ts.team_id = @id", teamId, true);
        }

        public List<CanvassTeamRow> ListTeams(int classId, int groupId)
        {
            List<CanvassTeamRow> result = new List<CanvassTeamRow>();
            // Exactly one of classId and groupId must be positive: (3, 0) lists class 3's teams,
            // while (0, 0) and (3, 5) both return an empty list.
            if ((classId <= 0 && groupId <= 0) || (classId > 0 && groupId > 0)) return result;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // The column name is chosen from two constant fragments; the id itself stays a
                // parameter.
                string owner = classId > 0 ? "class_id = @id" : "notification_id = @id";
                using (MySqlCommand command = new MySqlCommand(@"SELECT team_id, team_name, IFNULL(class_id, 0), IFNULL(notification_id, 0), IFNULL(serving_team_id, 0)
                      FROM canvass_teams WHERE " + owner + " ORDER BY team_name", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", classId > 0 ? classId : groupId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) result.Add(new CanvassTeamRow
                        {
                            TeamId = reader.GetInt32(0), Name = reader.GetString(1),
                            ClassId = reader.GetInt32(2), GroupId = reader.GetInt32(3),
                            ServingTeamId = reader.GetInt32(4)
                        });
                    // Members are read per team only after the first reader has been disposed,
                    // since a connection carries one open reader at a time; this costs one extra
                    // query per team.
                    foreach (CanvassTeamRow team in result)
                        using (MySqlCommand members = new MySqlCommand("SELECT person_id FROM canvass_team_members WHERE team_id=@id ORDER BY person_id", MelronorConnection))
                        {
                            members.Parameters.AddWithValue("@id", team.TeamId);
                            using (MySqlDataReader reader = members.ExecuteReader())
                                while (reader.Read()) team.PersonIds.Add(reader.GetInt32(0));
                        }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass teams could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        public int SaveTeam(int teamId, int classId, int groupId, string name, int servingTeamId)
        {
            // TryAssign must accept the pair and at least one of classId and groupId must be
            // positive.
            if (!CanvassPrivacy.TryAssign(classId, groupId) || (classId <= 0 && groupId <= 0)) return 0;
            // Trim cuts the name to 200 characters; a null or whitespace-only name becomes empty
            // and returns 0.
            string cleanName = Trim(name, 200);
            if (cleanName.Length == 0) return 0;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                // An update changes only the name and the serving team; the class or group owner
                // is fixed at insert. teamId is returned whether or not a row matched.
                if (teamId > 0)
                {
                    using (MySqlCommand command = new MySqlCommand(
                        "UPDATE canvass_teams SET team_name=@name, serving_team_id=@serving WHERE team_id=@id", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@name", cleanName);
                        // A non-positive servingTeamId is stored as NULL, clearing any earlier
                        // link.
                        command.Parameters.AddWithValue("@serving", servingTeamId > 0 ? (object)servingTeamId : DBNull.Value);
                        command.Parameters.AddWithValue("@id", teamId); command.ExecuteNonQuery(); return teamId;
                    }
                }
                using (MySqlCommand command = new MySqlCommand("INSERT INTO canvass_teams (class_id, notification_id, team_name, serving_team_id) VALUES (@class, @group, @name, @serving)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@class", classId > 0 ? (object)classId : DBNull.Value);
                    command.Parameters.AddWithValue("@group", groupId > 0 ? (object)groupId : DBNull.Value);
                    command.Parameters.AddWithValue("@name", cleanName);
                    command.Parameters.AddWithValue("@serving", servingTeamId > 0 ? (object)servingTeamId : DBNull.Value);
                    command.ExecuteNonQuery(); return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("OpenStreetMap canvass team could not be saved.", ex); return 0; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        public bool AddTeamMember(int teamId, int personId)
        {
            if (teamId <= 0 || personId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // INSERT IGNORE makes an existing membership a no-op, so adding the same person
                // twice still returns true.
                using (MySqlCommand command = new MySqlCommand("INSERT IGNORE INTO canvass_team_members (team_id, person_id) VALUES (@team, @person)", MelronorConnection))
                { command.Parameters.AddWithValue("@team", teamId); command.Parameters.AddWithValue("@person", personId); command.ExecuteNonQuery(); return true; }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("OpenStreetMap canvass team member could not be saved.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Retires a mapped neighborhood: team street assignments are removed, street ownership
        /// is cleared and the area is marked inactive. Stops and visits remain as history.
        /// </summary>
        public bool DeleteArea(int areaId)
        {
            if (areaId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Team links are removed first, while the join through canvass_streets can still
                // find this area's streets.
                using (MySqlCommand command = new MySqlCommand(
                    "DELETE ts FROM canvass_team_streets ts INNER JOIN canvass_streets s ON s.street_id = ts.street_id WHERE s.area_id = @area", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@area", areaId);
                    command.ExecuteNonQuery();
                }
                // Ownership is cleared next, so the retired streets no longer show up in class or
                // group stop listings.
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE canvass_streets SET class_id = NULL, notification_id = NULL WHERE area_id = @area", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@area", areaId);
                    command.ExecuteNonQuery();
                }
                // The three statements run separately; an exception after the first leaves the
                // earlier changes in place and returns false.
                using (MySqlCommand command = new MySqlCommand(
                    "UPDATE canvass_areas SET active = 0 WHERE area_id = @area", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@area", areaId);
                    // The result reports only whether the area row itself changed; active = 0
                    // hides it from ListAreas.
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass area could not be deleted.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool RemoveTeamMember(int teamId, int personId)
        {
            if (teamId <= 0 || personId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand(
                    "DELETE FROM canvass_team_members WHERE team_id = @team AND person_id = @person", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@team", teamId);
                    command.Parameters.AddWithValue("@person", personId);
                    // True even when no such membership existed, since the affected-row count is
                    // not checked.
                    command.ExecuteNonQuery(); return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass team member could not be removed.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Team id, person id and walker names for every team of one class or group, read in one query.
        /// </summary>
        public List<(int, int, string, string)> ListTeamMemberNames(int classId, int groupId)
        {
            List<(int, int, string, string)> members = new List<(int, int, string, string)>();
            // This method skips Ensure. If both ids are positive, the class id is used; if both
            // are non-positive, it returns empty without connecting.
            if ((classId <= 0 && groupId <= 0) || !ConnectToMySqlDatabase(ConnectionAuthorization)) return members;
            try
            {
                string owner = classId > 0 ? "t.class_id = @id" : "t.notification_id = @id";
                using (MySqlCommand command = new MySqlCommand(@"SELECT m.team_id, p.PersonId, p.FirstName, p.LastName
                      FROM canvass_team_members m
                      INNER JOIN canvass_teams t ON t.team_id = m.team_id
                      INNER JOIN people p ON p.PersonId = m.person_id
                      WHERE " + owner + " ORDER BY m.team_id, p.FirstName, p.LastName", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", classId > 0 ? classId : groupId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) members.Add((
                            reader.GetInt32(0), reader.GetInt32(1),
                            reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                            reader.IsDBNull(3) ? string.Empty : reader.GetString(3)));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Canvass team member names could not be read.", ex);
                // Cleared on failure, so callers get either every row or none.
                members.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return members;
        }

        /// <summary>
        /// People in a notification group for the volunteer picker, with leaders sorted ahead of members.
        /// </summary>
        public List<(int, string, string, bool)> ListGroupPeople(int groupId)
        {
            List<(int, string, string, bool)> people = new List<(int, string, string, bool)>();
            if (groupId <= 0 || !ConnectToMySqlDatabase(ConnectionAuthorization)) return people;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"SELECT p.PersonId, p.FirstName, p.LastName, m.IsLeader
                      FROM notification_group_members m
                      INNER JOIN people p ON p.PersonId = m.PersonId
                      WHERE m.NotificationId = @group
                      ORDER BY m.IsLeader DESC, p.LastName, p.FirstName", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@group", groupId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) people.Add((
                            reader.GetInt32(0),
                            reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                            !reader.IsDBNull(3) && Convert.ToInt32(reader.GetValue(3)) != 0));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Canvass group people could not be read.", ex);
                // Cleared on failure, like ListTeamMemberNames, so a partial read is never
                // returned.
                people.Clear();
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return people;
        }

        public bool GiveStreetToTeam(int streetId, int teamId)
        {
            if (streetId <= 0 || teamId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Because street_id is the key, giving a street to a new team replaces its
                // previous team instead of adding a second one.
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_team_streets (street_id, team_id) VALUES (@street, @team)
                      ON DUPLICATE KEY UPDATE team_id = VALUES(team_id)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@street", streetId);
                    command.Parameters.AddWithValue("@team", teamId);
                    command.ExecuteNonQuery(); return true;
                }
            }
            catch (Exception ex) { SimpleFileLogger.LogWarning("OpenStreetMap street could not be given to a team.", ex); return false; }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Merges follow-up steps into the stop without erasing steps recorded on another walk.
        /// </summary>
        public bool SaveOutreach(int stopId, string steps)
        {
            // Steps are normalized by parsing and reformatting. Nothing to save, or a non-positive
            // stopId, counts as success without touching the database.
            string incoming = CanvassOutreach.Format(CanvassOutreach.Parse(steps));
            if (stopId <= 0 || incoming.Length == 0) return true;
            Ensure();
            // Ensure runs first so the column flag is current; a missing column or a failed
            // connection gives false.
            if (!_hasOutreachColumn || !ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                string existing = string.Empty;
                using (MySqlCommand read = new MySqlCommand("SELECT outreach_steps FROM canvass_stops WHERE stop_id=@id", MelronorConnection))
                {
                    read.Parameters.AddWithValue("@id", stopId);
                    // A NULL or missing value reads as empty, so Merge always receives a string.
                    existing = MemberFieldRead.Text(read) ?? string.Empty;
                }
                using (MySqlCommand command = new MySqlCommand("UPDATE canvass_stops SET outreach_steps=@steps WHERE stop_id=@id", MelronorConnection))
                {
                    // CanvassOutreach.Merge combines the stored and incoming steps; the read and
                    // the write are separate statements on the same connection.
                    command.Parameters.AddWithValue("@steps", CanvassOutreach.Merge(existing, incoming));
                    command.Parameters.AddWithValue("@id", stopId);
                    command.ExecuteNonQuery();
                    // AfterSave runs after the update and while the connection is still open.
                    CanvassNetwork.AfterSave(stopId);
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Canvass outreach steps were not saved.", ex);
                return false;
            }
            finally { DisconnectFromMySqlDatabase(); }
        }

        /// <summary>
        /// Normalized home addresses of current church members, read once per call. The connection
        /// is open only for this query; callers use the result for matching and never hold it.
        /// </summary>
        public HashSet<string> MemberHomeKeys()
        {
            // Keys are already normalized by HomeKey, so an exact ordinal set is used for
            // matching.
            HashSet<string> keys = new HashSet<string>(StringComparer.Ordinal);
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return keys;
            try
            {
                using (MySqlCommand command = new MySqlCommand("SELECT Address FROM families WHERE Address IS NOT NULL", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Convert.ToString on GetValue accepts whatever type the Address column
                        // returns.
                        string key = CanvassOutreach.HomeKey(reader.IsDBNull(0) ? string.Empty : Convert.ToString(reader.GetValue(0)));
                        // Addresses that normalize to empty are skipped, so blank addresses never
                        // count as member homes.
                        if (key.Length > 0) keys.Add(key);
                    }
                }
            }
            catch (Exception ex)
            {
                // The keys read before a failure are still returned.
                SimpleFileLogger.LogWarning("Member home addresses could not be read for the canvass map.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return keys;
        }

        /// <summary>Marks the given rows when their address matches a current member's home.</summary>
        public void MarkMemberHomes(IEnumerable<CanvassStopRow> stops)
        {
            if (stops == null) return;
            // One query serves the whole batch; matching is then done in memory.
            HashSet<string> members = MemberHomeKeys();
            foreach (CanvassStopRow stop in stops)
            {
                string key = CanvassOutreach.HomeKey(stop.Address);
                // A stop whose address normalizes to empty is marked false, even if its previous
                // value was true.
                stop.MemberHome = key.Length > 0 && members.Contains(key);
            }
        }

        /// <summary>
        /// The Who visited where report: the visits of one date range with their walkers.
        /// Returns an empty list when the database is unavailable.
        /// </summary>
        public List<CanvassVisitReportRow> ListVisitReport(DateTime from, DateTime to)
        {
            List<CanvassVisitReportRow> rows = new List<CanvassVisitReportRow>();
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return rows;
            try
            {
                // Without the outreach column the report selects NULL there, which maps to an
                // empty OutreachSteps.
                string outreach = _hasOutreachColumn ? "st.outreach_steps" : "NULL";
                // The walker comes from v.person_id when it is set. Otherwise every member of the
                // visit's team is joined, so a team visit without a walker yields one row per
                // member, and a team with no members yields one row with PersonId 0 and an empty
                // name.
                string sql = @"SELECT v.visit_id, v.visited_at, v.result_code, st.stop_id, st.address_line, s.street_name,
                        st.latitude, st.longitude, IFNULL(s.class_id, 0), IFNULL(s.notification_id, 0),
                        IFNULL(v.team_id, 0), IFNULL(t.team_name, ''), IFNULL(p.PersonId, 0), IFNULL(p.FirstName, ''), IFNULL(p.LastName, ''),
                        " + outreach + @"
                    FROM canvass_visits v
                    INNER JOIN canvass_stops st ON st.stop_id = v.stop_id
                    INNER JOIN canvass_streets s ON s.street_id = st.street_id
                    LEFT JOIN canvass_teams t ON t.team_id = v.team_id
                    LEFT JOIN canvass_team_members m ON v.person_id IS NULL AND m.team_id = v.team_id
                    LEFT JOIN people p ON p.PersonId = IFNULL(v.person_id, m.person_id)
                    WHERE v.visited_at >= @from AND v.visited_at < @to
                    ORDER BY v.visited_at, v.visit_id";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    // Only the date parts are used and the upper bound is exclusive. From day 3 at
                    // 14:00 to day 5 at 09:00 covers day 3 00:00 up to, but not including, day 6
                    // 00:00, so both end days count in full.
                    command.Parameters.AddWithValue("@from", from.Date);
                    command.Parameters.AddWithValue("@to", to.Date.AddDays(1));
                    // PersonName joins first and last name with a space and then trims, so a lone
                    // first name "Ann" stays "Ann" without a trailing space.
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) rows.Add(new CanvassVisitReportRow
                        {
                            VisitId = reader.GetInt32(0),
                            VisitedAt = reader.GetDateTime(1),
                            Result = reader.IsDBNull(2) ? string.Empty : Convert.ToString(reader.GetValue(2)) ?? string.Empty,
                            StopId = reader.GetInt32(3),
                            Address = Convert.ToString(reader.GetValue(4)) ?? string.Empty,
                            Street = Convert.ToString(reader.GetValue(5)) ?? string.Empty,
                            Latitude = reader.IsDBNull(6) ? (double?)null : reader.GetDouble(6),
                            Longitude = reader.IsDBNull(7) ? (double?)null : reader.GetDouble(7),
                            ClassId = reader.GetInt32(8),
                            GroupId = reader.GetInt32(9),
                            TeamId = reader.GetInt32(10),
                            TeamName = Convert.ToString(reader.GetValue(11)) ?? string.Empty,
                            PersonId = reader.GetInt32(12),
                            PersonName = string.Concat(Convert.ToString(reader.GetValue(13)) ?? string.Empty, " ",
                                                       Convert.ToString(reader.GetValue(14)) ?? string.Empty).Trim(),
                            OutreachSteps = reader.IsDBNull(15) ? string.Empty : Convert.ToString(reader.GetValue(15)) ?? string.Empty
                        });
                }
            }
            catch (Exception ex)
            {
                // Rows read before a failure are returned, so the report can be partial.
                SimpleFileLogger.LogWarning("The Who visited where report could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return rows;
        }

        public int RecordVisit(int stopId, int teamId, int personId, string result, string note, int prayerId, int followUpId, bool doNotReturn)
        {
            // Unknown result codes and non-positive stops return 0 without writing.
            if (stopId <= 0 || !CanvassResults.IsKnown(result)) return 0;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_visits (stop_id, team_id, person_id, visited_at, result_code, note_text, prayer_request_id, followup_id)
                      VALUES (@stop, @team, @person, @now, @result, @note, @prayer, @follow)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@stop", stopId);
                    // Optional ids that are not positive are stored as NULL.
                    command.Parameters.AddWithValue("@team", teamId > 0 ? (object)teamId : DBNull.Value);
                    command.Parameters.AddWithValue("@person", personId > 0 ? (object)personId : DBNull.Value);
                    command.Parameters.AddWithValue("@now", DateTime.Now);
                    command.Parameters.AddWithValue("@result", result);
                    command.Parameters.AddWithValue("@note", Trim(note, 1000));
                    command.Parameters.AddWithValue("@prayer", prayerId > 0 ? (object)prayerId : DBNull.Value);
                    command.Parameters.AddWithValue("@follow", followUpId > 0 ? (object)followUpId : DBNull.Value);
                    command.ExecuteNonQuery();
                    // A stop is marked do-not-return when the flag is set or the result code
                    // itself is do_not_return; only AllowVisitAgain clears the mark.
                    if (doNotReturn || result == "do_not_return")
                    {
                        using (MySqlCommand update = new MySqlCommand("UPDATE canvass_stops SET do_not_return = 1 WHERE stop_id = @id", MelronorConnection))
                        {
                            update.Parameters.AddWithValue("@id", stopId);
                            update.ExecuteNonQuery();
                        }
                    }
                    CanvassNetwork.AfterSave(stopId);
                    // LastInsertedId belongs to the insert command, so the later update on a
                    // separate command does not change it.
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass visit could not be saved for stop " + stopId.ToString(CultureInfo.InvariantCulture) + ".", ex);
                // 0 marks failure; if the failure came after the insert, that visit row stays
                // stored.
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Attaches an existing person to a stop without changing that person's records.</summary>
        public bool LinkExistingPerson(int stopId, int personId)
        {
            if (stopId <= 0 || personId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Any earlier link on the stop is overwritten; only the stop row changes.
                using (MySqlCommand command = new MySqlCommand("UPDATE canvass_stops SET linked_person_id = @person WHERE stop_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@person", personId);
                    command.Parameters.AddWithValue("@id", stopId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap stop could not be linked to an existing person.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool AllowVisitAgain(int stopId)
        {
            if (stopId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Clears the mark set by RecordVisit; a later visit with do_not_return sets it
                // again.
                using (MySqlCommand command = new MySqlCommand("UPDATE canvass_stops SET do_not_return = 0 WHERE stop_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", stopId);
                    return command.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap do-not-return mark could not be cleared.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        private List<CanvassStopRow> ListStops(string filter, int id, bool includeNotes)
        {
            List<CanvassStopRow> result = new List<CanvassStopRow>();
            if (id <= 0) return result;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // When notes are excluded, the query selects a literal empty string, so the column
                // positions stay the same.
                string note = includeNotes ? "IFNULL(v.note_text, '')" : "''";
                // canvass_team_streets is keyed on street_id and the subquery picks one visit, so
                // each stop yields at most one row. It carries its latest result as chosen by the
                // highest visit_id.
                string sql = @"SELECT st.stop_id, st.street_id, s.street_name, st.kind, st.address_line, IFNULL(st.place_name, ''),
                        st.latitude, st.longitude, st.do_not_return, IFNULL(st.linked_person_id, 0),
                        IFNULL(v.result_code, ''), " + note + @",
                        IFNULL(s.class_id, 0), IFNULL(s.notification_id, 0), IFNULL(ts.team_id, 0), IFNULL(s.area_id, 0),
                        " + (_hasOutreachColumn ? "st.outreach_steps" : "NULL") + @"
                    FROM canvass_stops st
                    INNER JOIN canvass_streets s ON s.street_id = st.street_id
                    LEFT JOIN canvass_team_streets ts ON ts.street_id = s.street_id
                    LEFT JOIN canvass_visits v ON v.visit_id = (
                        SELECT MAX(visit_id) FROM canvass_visits WHERE stop_id = st.stop_id)
                    WHERE " + filter + @"
                    ORDER BY s.street_name, st.address_line";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", id);
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by position and must follow the SELECT list; the
                            // IFNULL wrappers make the integer columns readable without null
                            // checks.
                            result.Add(new CanvassStopRow
                            {
                                StopId = reader.GetInt32(0), StreetId = reader.GetInt32(1),
                                Street = reader.GetString(2), Kind = reader.GetString(3),
                                Address = reader.GetString(4), PlaceName = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                                Latitude = reader.IsDBNull(6) ? (double?)null : reader.GetDouble(6),
                                Longitude = reader.IsDBNull(7) ? (double?)null : reader.GetDouble(7),
                                DoNotReturn = reader.GetInt32(8) != 0,
                                LinkedPersonId = reader.GetInt32(9),
                                Result = reader.IsDBNull(10) ? string.Empty : reader.GetString(10),
                                Note = reader.IsDBNull(11) ? string.Empty : reader.GetString(11),
                                ClassId = reader.GetInt32(12), GroupId = reader.GetInt32(13),
                                TeamId = reader.GetInt32(14), AreaId = reader.GetInt32(15),
                                OutreachSteps = reader.IsDBNull(16) ? string.Empty : reader.GetString(16)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Stops read before a failure are returned.
                SimpleFileLogger.LogWarning("OpenStreetMap canvass doors could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Runs on the caller's open connection. The no-op duplicate update makes the insert
        /// succeed whether or not the street exists, and the select then fetches its id in either
        /// case; 0 means no row was found.
        /// </summary>
        private int EnsureStreet(int areaId, string name)
        {
            using (MySqlCommand command = new MySqlCommand(
                "INSERT INTO canvass_streets (area_id, street_name) VALUES (@area, @name)\r\n                  ON DUPLICATE KEY UPDATE street_name = street_name", MelronorConnection))
            {
                command.Parameters.AddWithValue("@area", areaId);
                command.Parameters.AddWithValue("@name", name);
                command.ExecuteNonQuery();
                using (MySqlCommand select = new MySqlCommand("SELECT street_id FROM canvass_streets WHERE area_id=@area AND street_name=@name", MelronorConnection))
                {
                    select.Parameters.AddWithValue("@area", areaId);
                    select.Parameters.AddWithValue("@name", name);
                    object value = select.ExecuteScalar();
                    return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Shared by the update and insert in SaveArea, so the parameter names must match both
        /// statements; the boundary text is cut to its 2000-character column.
        /// </summary>
        private static void BindArea(MySqlCommand command, string name, string boundary, CanvassBounds bounds)
        {
            command.Parameters.AddWithValue("@name", name);
            command.Parameters.AddWithValue("@text", Trim(boundary, 2000));
            command.Parameters.AddWithValue("@s", bounds.South);
            command.Parameters.AddWithValue("@w", bounds.West);
            command.Parameters.AddWithValue("@n", bounds.North);
            command.Parameters.AddWithValue("@e", bounds.East);
        }

        /// <summary>
        /// Column positions follow the ListAreas SELECT. Bounds are built only when all four edges
        /// are non-null, so a partly filled row gets null Bounds.
        /// </summary>
        private static CanvassAreaRow ReadArea(MySqlDataReader reader)
        {
            CanvassBounds? bounds = null;
            if (!reader.IsDBNull(3) && !reader.IsDBNull(4) && !reader.IsDBNull(5) && !reader.IsDBNull(6))
                bounds = new CanvassBounds(reader.GetDouble(3), reader.GetDouble(4), reader.GetDouble(5), reader.GetDouble(6));
            return new CanvassAreaRow
            {
                AreaId = reader.GetInt32(0), Name = reader.GetString(1),
                Boundary = reader.IsDBNull(2) ? string.Empty : reader.GetString(2), Bounds = bounds
            };
        }

        /// <summary>
        /// Null becomes empty, whitespace is trimmed, then the result is cut to max characters: "
        /// Oak  " with max 2 gives "Oa".
        /// </summary>
        private static string Trim(string value, int max)
        {
            string clean = (value ?? string.Empty).Trim();
            return clean.Length > max ? clean.Substring(0, max) : clean;
        }

        /// <summary>
        /// Every mapped house with a visit or an outreach step, for the outreach network
        /// administration page; a positive stop id narrows the list to that one stop.
        /// </summary>
        public List<CanvassNetworkRow> ListNetworkCoverage(int stopId = 0)
        {
            // A non-positive stopId lists all qualifying houses; a positive one narrows to that
            // stop, which may still return nothing.
            List<CanvassNetworkRow> result = new List<CanvassNetworkRow>();
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // Without the outreach column the expression is an empty literal, so only visited
                // houses qualify.
                string anyOutreach = _hasOutreachColumn ? "IFNULL(st.outreach_steps, '')" : "''";
                // Only houses are included, and each must have non-empty outreach or at least one
                // visit. The last visit time is the maximum visited_at, not the highest visit id.
                string sql = @"SELECT st.stop_id, st.address_line, s.street_name, st.latitude, st.longitude, " + anyOutreach + @",
                        (SELECT MAX(v.visited_at) FROM canvass_visits v WHERE v.stop_id = st.stop_id)
                    FROM canvass_stops st
                    INNER JOIN canvass_streets s ON s.street_id = st.street_id
                    WHERE st.kind = 'house'" + (stopId > 0 ? " AND st.stop_id = @id" : string.Empty) + @"
                      AND (" + anyOutreach + @" <> '' OR EXISTS (SELECT 1 FROM canvass_visits v2 WHERE v2.stop_id = st.stop_id))";
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    // @id is bound only when the stop filter fragment was added to the SQL.
                    if (stopId > 0) command.Parameters.AddWithValue("@id", stopId);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) result.Add(CanvassNetworkRow.From(
                            reader.GetInt32(0),
                            reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                            reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                            reader.IsDBNull(3) ? (double?)null : Convert.ToDouble(reader.GetValue(3), CultureInfo.InvariantCulture),
                            reader.IsDBNull(4) ? (double?)null : Convert.ToDouble(reader.GetValue(4), CultureInfo.InvariantCulture),
                            reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                            reader.IsDBNull(6) ? (DateTime?)null : reader.GetDateTime(6)));
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Canvass homes for the outreach network could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        // ------------------------------------------------------------------
        // Door information, prospects, and the summary
        // ------------------------------------------------------------------

        /// <summary>
        /// Adds the door-level information columns on visits and the prospect provenance
        /// columns on visitors.
        /// </summary>
        public void EnsureFollowUpColumns()
        {
            // Runs on MelronorConnection as it stands and opens nothing itself, so it works only
            // between connect and disconnect, as inside Ensure; it also alters the visitors table,
            // which this class does not create.
            TryAddColumn(MelronorConnection, "canvass_visits", "contact_phone", "VARCHAR(40) NULL");
            TryAddColumn(MelronorConnection, "canvass_visits", "contact_email", "VARCHAR(200) NULL");
            TryAddColumn(MelronorConnection, "canvass_visits", "people_in_home", "INT NULL");
            TryAddColumn(MelronorConnection, "canvass_visits", "has_church_home", "TINYINT(1) NULL");
            TryAddColumn(MelronorConnection, "canvass_visits", "consent_to_contact", "TINYINT(1) NULL");
            TryAddColumn(MelronorConnection, "canvass_visits", "interests", "VARCHAR(500) NULL");
            TryAddColumn(MelronorConnection, "visitors", "prospect_area_id", "INT NULL");
            TryAddColumn(MelronorConnection, "visitors", "prospect_team_id", "INT NULL");
            TryAddColumn(MelronorConnection, "visitors", "prospect_found_on", "DATETIME NULL");
            TryAddColumn(MelronorConnection, "visitors", "prospect_stop_id", "INT NULL");
        }

        public bool IsProspect(int personId)
        {
            if (personId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand("SELECT prospect_id FROM prospects WHERE person_id=@id LIMIT 1", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    object value = command.ExecuteScalar();
                    // A matching row means the person is a prospect; no row, NULL or a failure all
                    // read as false.
                    return value != null && value != DBNull.Value;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A prospect row could not be read.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool SetProspectCategory(int personId, bool prospect)
        {
            if (personId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Passing false deletes the row, and deleting a missing row still returns true.
                if (!prospect)
                {
                    using (MySqlCommand command = new MySqlCommand("DELETE FROM prospects WHERE person_id=@id", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@id", personId);
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
                // Passing true adds the row or leaves an existing one as it is, so its original
                // found_on is kept.
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO prospects (person_id, found_on)
                      VALUES (@id, @now)
                      ON DUPLICATE KEY UPDATE person_id = person_id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    command.Parameters.AddWithValue("@now", DateTime.Now);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The prospect category could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Saves the door answers on a prospect row. Where the person was first found is kept
        /// from the earliest save; the answers themselves follow the latest visit.
        /// </summary>
        public bool UpsertProspect(int personId, CanvassDoorFields fields, int areaId, int teamId, int stopId, DateTime foundOn)
        {
            // Answer columns take the latest values, while provenance columns are written only
            // while still NULL. A first save with area 4 and a second with area 7 keep area 4; if
            // the first had area 0, which is stored as NULL, the second fills in 7.
            if (personId <= 0) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO prospects (person_id, please_contact, interests, has_church_home, people_in_home, found_area_id, found_team_id, found_on, canvass_stop_id)
                      VALUES (@person, @consent, @interests, @church, @home, @area, @team, @found, @stop)
                      ON DUPLICATE KEY UPDATE
                        please_contact = VALUES(please_contact),
                        interests = VALUES(interests),
                        has_church_home = VALUES(has_church_home),
                        people_in_home = VALUES(people_in_home),
                        found_area_id = IF(found_area_id IS NULL, VALUES(found_area_id), found_area_id),
                        found_team_id = IF(found_team_id IS NULL, VALUES(found_team_id), found_team_id),
                        found_on = IF(found_on IS NULL, VALUES(found_on), found_on),
                        canvass_stop_id = IF(canvass_stop_id IS NULL, VALUES(canvass_stop_id), canvass_stop_id)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@person", personId);
                    // Booleans are stored as 1 or 0, never NULL, so a later false answer
                    // overwrites an earlier true.
                    command.Parameters.AddWithValue("@consent", fields.ConsentToContact ? 1 : 0);
                    command.Parameters.AddWithValue("@interests", Trim(fields.Interests, 500));
                    command.Parameters.AddWithValue("@church", fields.HasChurchHome ? 1 : 0);
                    command.Parameters.AddWithValue("@home", fields.PeopleInHome.HasValue ? (object)fields.PeopleInHome.Value : DBNull.Value);
                    command.Parameters.AddWithValue("@area", areaId > 0 ? (object)areaId : DBNull.Value);
                    command.Parameters.AddWithValue("@team", teamId > 0 ? (object)teamId : DBNull.Value);
                    // foundOn takes effect only for a new row or one whose found_on is still NULL.
                    command.Parameters.AddWithValue("@found", foundOn);
                    command.Parameters.AddWithValue("@stop", stopId > 0 ? (object)stopId : DBNull.Value);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A prospect row could not be saved.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Copies a prospect's provenance onto the person's visitor row, keeps any answers the
        /// visitor row already has, and then removes the prospect row.
        /// </summary>
        public bool ConvertProspectToVisitor(int personId)
        {
            // CanvassProspectRules.ConvertsWithoutDuplicate receives personId in both arguments
            // and must accept it before any change.
            if (personId <= 0 || !CanvassProspectRules.ConvertsWithoutDuplicate(personId, personId)) return false;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // The inner join updates only when both a visitor and a prospect row exist.
                // Provenance is copied unconditionally, while please_contact and comments keep the
                // visitor's existing nonzero or non-blank values.
                using (MySqlCommand command = new MySqlCommand(@"UPDATE visitors v
                      INNER JOIN prospects p ON p.person_id = v.person_id
                      SET v.prospect_area_id = p.found_area_id,
                          v.prospect_team_id = p.found_team_id,
                          v.prospect_found_on = p.found_on,
                          v.prospect_stop_id = p.canvass_stop_id,
                          v.please_contact = IF(v.please_contact <> 0, v.please_contact, p.please_contact),
                          v.comments = IF(v.comments IS NULL OR TRIM(v.comments) = '', IFNULL(p.interests, ''), v.comments)
                      WHERE v.person_id = @id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    command.ExecuteNonQuery();
                }
                // The delete runs even if no visitor row matched above, in which case the prospect
                // row and its provenance are gone.
                using (MySqlCommand command = new MySqlCommand("DELETE FROM prospects WHERE person_id=@id", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A prospect could not be marked as a visitor.", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// People already in the church database who match a door's name, e-mail or phone
        /// number, with their current categories. At most twenty rows.
        /// </summary>
        public List<CanvassKnownPerson> FindKnownPeople(string first, string last, string phone, string email)
        {
            List<CanvassKnownPerson> result = new List<CanvassKnownPerson>();
            string cleanFirst = (first ?? string.Empty).Trim();
            string cleanLast = (last ?? string.Empty).Trim();
            string cleanEmail = (email ?? string.Empty).Trim();
            // Only the last ten digits are kept: "1 (555) 010-2030" gives "15550102030", which
            // becomes "5550102030".
            string digits = Digits(phone);
            if (digits.Length > 10) digits = digits.Substring(digits.Length - 10);
            // At least a name part, an e-mail or seven digits is needed; otherwise the method
            // returns empty without connecting.
            if (cleanFirst.Length == 0 && cleanLast.Length == 0 && cleanEmail.Length == 0 && digits.Length < 7) return result;
            // The query below reads unconfirmed_people, which Ensure does not create, so that
            // table is ensured first.
            EnsureUnconfirmedTable();
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // The name branch needs a non-empty first name and also compares last names, so an
                // empty last name matches only people whose trimmed last name is empty. E-mail
                // matches case-insensitively. The phone branch strips dashes, parentheses and
                // spaces from CellPhone and matches the digits as a suffix. LIMIT 20 has no ORDER
                // BY, so which twenty rows come back is not fixed.
                using (MySqlCommand command = new MySqlCommand(@"SELECT p.PersonId, IFNULL(p.FirstName, ''), IFNULL(p.LastName, ''), IFNULL(p.CellPhone, ''), IFNULL(p.Email, ''), IFNULL(p.Comments, ''),
                        EXISTS(SELECT 1 FROM visitors v WHERE v.person_id = p.PersonId),
                        EXISTS(SELECT 1 FROM ChurchMembers m WHERE m.PersonId = p.PersonId AND m.IsActive <> 0),
                        EXISTS(SELECT 1 FROM prospects r WHERE r.person_id = p.PersonId),
                        EXISTS(SELECT 1 FROM unconfirmed_people u WHERE u.person_id = p.PersonId)
                      FROM people p
                      WHERE (@first <> '' AND LOWER(TRIM(p.FirstName)) = LOWER(@first) AND LOWER(TRIM(p.LastName)) = LOWER(@last))
                         OR (@mail <> '' AND LOWER(TRIM(p.Email)) = LOWER(@mail))
                         OR (@digits <> '' AND REPLACE(REPLACE(REPLACE(REPLACE(IFNULL(p.CellPhone, ''), '-', ''), '(', ''), ')', ''), ' ', '') LIKE CONCAT('%', @digits))
                      LIMIT 20", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@first", cleanFirst);
                    command.Parameters.AddWithValue("@last", cleanLast);
                    command.Parameters.AddWithValue("@mail", cleanEmail);
                    // Fewer than seven digits become empty, which switches off the phone branch.
                    command.Parameters.AddWithValue("@digits", digits.Length >= 7 ? digits : string.Empty);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read()) result.Add(new CanvassKnownPerson
                        {
                            PersonId = reader.GetInt32(0), FirstName = reader.GetString(1),
                            LastName = reader.GetString(2), Phone = reader.GetString(3),
                            Email = reader.GetString(4), Comments = reader.GetString(5),
                            IsVisitor = reader.GetInt32(6) != 0, IsMember = reader.GetInt32(7) != 0,
                            IsProspect = reader.GetInt32(8) != 0, IsUnconfirmed = reader.GetInt32(9) != 0
                        });
                }
            }
            catch (Exception ex)
            {
                // Matches read before a failure are returned.
                SimpleFileLogger.LogWarning("People search for a canvass door could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Overload that also stores door answers; null fields are treated as a default
        /// CanvassDoorFields. Unlike the eight-argument overload, it does not call
        /// CanvassNetwork.AfterSave.
        /// </summary>
        public int RecordVisit(int stopId, int teamId, int walkerPersonId, string result, string note, int prayerId, int followUpId, bool doNotReturn, CanvassDoorFields fields)
        {
            if (stopId <= 0 || !CanvassResults.IsKnown(result)) return 0;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return 0;
            try
            {
                CanvassDoorFields door = fields ?? new CanvassDoorFields();
                using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_visits (stop_id, team_id, person_id, visited_at, result_code, note_text, prayer_request_id, followup_id,
                        contact_phone, contact_email, people_in_home, has_church_home, consent_to_contact, interests)
                      VALUES (@stop, @team, @person, @now, @result, @note, @prayer, @follow, @phone, @email, @home, @church, @consent, @interests)", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@stop", stopId);
                    command.Parameters.AddWithValue("@team", teamId > 0 ? (object)teamId : DBNull.Value);
                    command.Parameters.AddWithValue("@person", walkerPersonId > 0 ? (object)walkerPersonId : DBNull.Value);
                    command.Parameters.AddWithValue("@now", DateTime.Now);
                    command.Parameters.AddWithValue("@result", result);
                    command.Parameters.AddWithValue("@note", Trim(note, 1000));
                    command.Parameters.AddWithValue("@prayer", prayerId > 0 ? (object)prayerId : DBNull.Value);
                    command.Parameters.AddWithValue("@follow", followUpId > 0 ? (object)followUpId : DBNull.Value);
                    // Blank phone, e-mail and interests become NULL; other values are trimmed and
                    // cut to their column sizes.
                    command.Parameters.AddWithValue("@phone", NullIfEmpty(door.Phone, 40));
                    command.Parameters.AddWithValue("@email", NullIfEmpty(door.Email, 200));
                    command.Parameters.AddWithValue("@home", door.PeopleInHome.HasValue ? (object)door.PeopleInHome.Value : DBNull.Value);
                    // Church home and consent are stored as 0 or 1, never NULL.
                    command.Parameters.AddWithValue("@church", door.HasChurchHome ? 1 : 0);
                    command.Parameters.AddWithValue("@consent", door.ConsentToContact ? 1 : 0);
                    command.Parameters.AddWithValue("@interests", NullIfEmpty(door.Interests, 500));
                    command.ExecuteNonQuery();
                    if (doNotReturn || result == "do_not_return")
                    {
                        using (MySqlCommand update = new MySqlCommand("UPDATE canvass_stops SET do_not_return = 1 WHERE stop_id = @id", MelronorConnection))
                        {
                            update.Parameters.AddWithValue("@id", stopId);
                            update.ExecuteNonQuery();
                        }
                    }
                    return (int)command.LastInsertedId;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("OpenStreetMap canvass visit could not be saved for stop " + stopId.ToString(CultureInfo.InvariantCulture) + ".", ex);
                return 0;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// One row per mapped stop with its area, team, owning class or group, latest result
        /// and whether its linked person is a prospect, for the canvass summary.
        /// </summary>
        public List<CanvassSummaryFact> ListSummaryFacts()
        {
            List<CanvassSummaryFact> result = new List<CanvassSummaryFact>();
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                // Stops join their area without an active filter, so stops of retired areas are
                // included. The latest result comes from the highest visit_id, and PersonId is 0
                // when no person is linked to the stop.
                using (MySqlCommand command = new MySqlCommand(@"SELECT IFNULL(a.area_name, ''), IFNULL(t.team_name, ''),
                        IFNULL(c.class_name, IFNULL(g.GroupName, '')),
                        IFNULL(v.result_code, ''), IFNULL(st.linked_person_id, 0),
                        IF(pr.prospect_id IS NULL, 0, 1)
                    FROM canvass_stops st
                    INNER JOIN canvass_streets s ON s.street_id = st.street_id
                    INNER JOIN canvass_areas a ON a.area_id = s.area_id
                    LEFT JOIN canvass_team_streets ts ON ts.street_id = s.street_id
                    LEFT JOIN canvass_teams t ON t.team_id = ts.team_id
                    LEFT JOIN sunday_school_classes c ON c.id = s.class_id
                    LEFT JOIN notification_groups g ON g.NotificationId = s.notification_id
                    LEFT JOIN canvass_visits v ON v.visit_id = (
                        SELECT MAX(visit_id) FROM canvass_visits WHERE stop_id = st.stop_id)
                    LEFT JOIN prospects pr ON pr.person_id = st.linked_person_id", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                    while (reader.Read()) result.Add(new CanvassSummaryFact
                    {
                        Area = reader.GetString(0), Team = reader.GetString(1),
                        ClassOrGroup = reader.GetString(2), Result = reader.GetString(3),
                        PersonId = reader.GetInt32(4), IsProspect = reader.GetInt32(5) != 0
                    });
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The canvass summary could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        /// <summary>
        /// Trims and cuts like Trim, then maps an empty result to DBNull so the column stores NULL.
        /// </summary>
        private static object NullIfEmpty(string value, int max)
        {
            string clean = Trim(value, max);
            return clean.Length != 0 ? (object)clean : DBNull.Value;
        }

        /// <summary>
        /// Keeps every character that char.IsDigit accepts, in order; null gives an empty string.
        /// </summary>
        private static string Digits(string value)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in value ?? string.Empty)
                if (char.IsDigit(c)) digits.Append(c);
            return digits.ToString();
        }

        // ------------------------------------------------------------------
        // Printed walk sheets
        // ------------------------------------------------------------------

        /// <summary>
        /// Stores each printed sheet's code with its street and the lines printed on it, so a
        /// returned sheet can be matched back to its stops.
        /// </summary>
        public void RememberSheets(IReadOnlyList<CanvassSheetPage> pages)
        {
            if (pages == null || pages.Count == 0) return;
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                // With no open connection, nothing is stored and a warning with no exception is
                // logged.
                SimpleFileLogger.LogWarning("Printed walk sheet codes could not be stored. The church database is not open.", null);
                return;
            }
            try
            {
                foreach (CanvassSheetPage page in pages)
                {
                    if (page == null || string.IsNullOrWhiteSpace(page.Code)) continue;
                    // Codes are trimmed and cut to the 64-character key, so two codes that differ
                    // only after 64 characters share one sheet row.
                    string code = page.Code.Trim();
                    if (code.Length > 64) code = code.Substring(0, 64);
                    // A reprinted code updates its sheet row but keeps its original created_at.
                    using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_sheets (sheet_code, area_id, team_id, street_id, page_no, street_name, created_at)
                          VALUES (@code, @area, @team, @street, @page, @name, @at)
                          ON DUPLICATE KEY UPDATE area_id=@area, team_id=@team, street_id=@street, page_no=@page, street_name=@name", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@code", code);
                        command.Parameters.AddWithValue("@area", page.AreaId);
                        command.Parameters.AddWithValue("@team", page.TeamId);
                        command.Parameters.AddWithValue("@street", page.StreetId);
                        command.Parameters.AddWithValue("@page", page.PageNumber);
                        command.Parameters.AddWithValue("@name", Trim(page.Street, 200));
                        command.Parameters.AddWithValue("@at", DateTime.Now);
                        command.ExecuteNonQuery();
                    }
                    // Old lines are deleted before reinserting, so a stored sheet holds exactly
                    // the lines of its latest print.
                    using (MySqlCommand command = new MySqlCommand("DELETE FROM canvass_sheet_stops WHERE sheet_code=@code", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@code", code);
                        command.ExecuteNonQuery();
                    }
                    // Line numbers restart at 1 for each page and follow the order of page.Lines.
                    int lineNumber = 1;
                    foreach (CanvassWalkLine line in page.Lines)
                    {
                        using (MySqlCommand command = new MySqlCommand(@"INSERT INTO canvass_sheet_stops
                              (sheet_code, line_no, stop_id, address_text, place_name, do_not_return, class_id, group_id)
                              VALUES (@code, @line, @stop, @address, @place, @dnr, @classId, @groupId)", MelronorConnection))
                        {
                            command.Parameters.AddWithValue("@code", code);
                            command.Parameters.AddWithValue("@line", lineNumber);
                            command.Parameters.AddWithValue("@stop", line.StopId);
                            command.Parameters.AddWithValue("@address", Trim(line.Address, 300));
                            command.Parameters.AddWithValue("@place", Trim(line.Place, 200));
                            command.Parameters.AddWithValue("@dnr", line.DoNotReturn ? 1 : 0);
                            command.Parameters.AddWithValue("@classId", line.ClassId);
                            command.Parameters.AddWithValue("@groupId", line.GroupId);
                            command.ExecuteNonQuery();
                            lineNumber++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, earlier pages stay stored and the current page may hold only some of
                // its lines.
                SimpleFileLogger.LogWarning("Printed walk sheet codes could not be stored.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Every stored walk sheet by its code, with its printed lines in order.</summary>
        public Dictionary<string, CanvassSheetPage> LoadSheets()
        {
            // Keys are matched case-insensitively, so lookups ignore letter case in codes.
            Dictionary<string, CanvassSheetPage> result = new Dictionary<string, CanvassSheetPage>(StringComparer.OrdinalIgnoreCase);
            Ensure();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization))
            {
                SimpleFileLogger.LogWarning("Printed walk sheet codes could not be read. The church database is not open.", null);
                return result;
            }
            try
            {
                // The LEFT JOIN returns a sheet without lines once, with NULL line columns.
                // Ordering by code and line number keeps each sheet's lines contiguous and in
                // print order.
                using (MySqlCommand command = new MySqlCommand(@"SELECT s.sheet_code, s.area_id, s.team_id, s.street_id, s.page_no, s.street_name,
                             d.line_no, d.stop_id, d.address_text, d.place_name, d.do_not_return, d.class_id, d.group_id
                      FROM canvass_sheets s
                      LEFT JOIN canvass_sheet_stops d ON d.sheet_code = s.sheet_code
                      ORDER BY s.sheet_code, d.line_no", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    Dictionary<string, List<CanvassWalkLine>> lines = new Dictionary<string, List<CanvassWalkLine>>(StringComparer.OrdinalIgnoreCase);
                    Dictionary<string, CanvassSheetPage> pages = new Dictionary<string, CanvassSheetPage>(StringComparer.OrdinalIgnoreCase);
                    while (reader.Read())
                    {
                        string code = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                        if (code.Length == 0) continue;
                        // The first row of each code creates the page; a NULL page number defaults
                        // to 1.
                        if (!pages.ContainsKey(code))
                        {
                            pages[code] = new CanvassSheetPage
                            {
                                Code = code,
                                AreaId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1),
                                TeamId = reader.IsDBNull(2) ? 0 : reader.GetInt32(2),
                                StreetId = reader.IsDBNull(3) ? 0 : reader.GetInt32(3),
                                PageNumber = reader.IsDBNull(4) ? 1 : reader.GetInt32(4),
                                Street = reader.IsDBNull(5) ? string.Empty : reader.GetString(5)
                            };
                            lines[code] = new List<CanvassWalkLine>();
                        }
                        // A NULL stop_id marks a sheet with no lines, which keeps its page and an
                        // empty line list.
                        if (reader.IsDBNull(7)) continue;
                        CanvassSheetPage page = pages[code];
                        // Street, area and team come from the sheet row; the class, group and
                        // do-not-return flag come from the stored line.
                        lines[code].Add(new CanvassWalkLine
                        {
                            StopId = reader.GetInt32(7),
                            StreetId = page.StreetId, AreaId = page.AreaId, TeamId = page.TeamId,
                            ClassId = reader.IsDBNull(11) ? 0 : reader.GetInt32(11),
                            GroupId = reader.IsDBNull(12) ? 0 : reader.GetInt32(12),
                            Street = page.Street,
                            Address = reader.IsDBNull(8) ? string.Empty : reader.GetString(8),
                            Place = reader.IsDBNull(9) ? string.Empty : reader.GetString(9),
                            DoNotReturn = !reader.IsDBNull(10) && reader.GetInt32(10) != 0
                        });
                    }
                    foreach (KeyValuePair<string, CanvassSheetPage> entry in pages)
                    {
                        // Each result page is built fresh with its collected line list attached.
                        result[entry.Key] = new CanvassSheetPage
                        {
                            Code = entry.Value.Code, AreaId = entry.Value.AreaId, TeamId = entry.Value.TeamId,
                            StreetId = entry.Value.StreetId, PageNumber = entry.Value.PageNumber,
                            Street = entry.Value.Street, Lines = lines[entry.Key]
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Printed walk sheet codes could not be read.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        public CanvassSheetPage FindSheet(string code)
        {
            // The code passes through CanvassSheetPlan.Normalize and is then looked up
            // case-insensitively; every stored sheet is loaded on each call, and null means no
            // match.
            string clean = CanvassSheetPlan.Normalize(code);
            if (clean.Length == 0) return null;
            CanvassSheetPage page;
            return LoadSheets().TryGetValue(clean, out page) ? page : null;
        }

        // ------------------------------------------------------------------
        // Unconfirmed people and the people filter
        // ------------------------------------------------------------------

        /// <summary>Creates the unconfirmed_people table once per connection setting.</summary>
        public void EnsureUnconfirmedTable()
        {
            // Readiness is cached per connection setting. An empty setting is never cached, so the
            // table is checked on every call, and a changed setting triggers a new check.
            string authorization = ConnectionAuthorization ?? string.Empty;
            if (authorization.Length > 0 && string.Equals(_unconfirmedReadyFor, authorization, StringComparison.Ordinal)) return;
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return;
            try
            {
                using (MySqlCommand command = new MySqlCommand(CreateUnconfirmedPeopleSql, MelronorConnection))
                {
                    TryEnsureTable(command);
                    // Recorded only after TryEnsureTable returns without throwing.
                    _unconfirmedReadyFor = authorization;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The unconfirmed_people table could not be created.", ex);
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool IsUnconfirmed(int personId)
        {
            if (personId <= 0) return false;
            EnsureUnconfirmedTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                using (MySqlCommand command = new MySqlCommand("SELECT person_id FROM unconfirmed_people WHERE person_id=@id LIMIT 1", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    object value = command.ExecuteScalar();
                    // No row, a NULL value or a read failure all read as not unconfirmed.
                    return value != null && value != DBNull.Value;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Unconfirmed category could not be read for person " + personId.ToString() + ".", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        public bool SetUnconfirmed(int personId, bool unconfirmed)
        {
            if (personId <= 0) return false;
            EnsureUnconfirmedTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return false;
            try
            {
                // Passing false deletes the mark; passing true uses INSERT IGNORE, which keeps the
                // original marked_on and source for a person already marked.
                if (!unconfirmed)
                {
                    using (MySqlCommand command = new MySqlCommand("DELETE FROM unconfirmed_people WHERE person_id=@id", MelronorConnection))
                    {
                        command.Parameters.AddWithValue("@id", personId);
                        command.ExecuteNonQuery();
                        return true;
                    }
                }
                using (MySqlCommand command = new MySqlCommand(@"INSERT IGNORE INTO unconfirmed_people (person_id, marked_on, source)
                      VALUES (@id, @now, 'people')", MelronorConnection))
                {
                    command.Parameters.AddWithValue("@id", personId);
                    command.Parameters.AddWithValue("@now", DateTime.Now);
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Unconfirmed category could not be saved for person " + personId.ToString() + ".", ex);
                return false;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>Ids of all unconfirmed people, or null when they could not be read.</summary>
        public HashSet<int> ListUnconfirmedPersonIds()
        {
            // Null signals failure, unlike an empty set, which means no one is marked.
            EnsureUnconfirmedTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return null;
            try
            {
                HashSet<int> ids = new HashSet<int>();
                using (MySqlCommand command = new MySqlCommand("SELECT person_id FROM unconfirmed_people", MelronorConnection))
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read()) ids.Add(reader.GetInt32(0));
                    return ids;
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Unconfirmed people list could not be read.", ex);
                return null;
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
        }

        /// <summary>
        /// Visitor, prospect, unconfirmed and tagged person ids for the people filter, read
        /// over one connection.
        /// </summary>
        public PeopleCategoryIds ListCategoryIds(string tagName)
        {
            // One connection serves all four reads. There is no catch here because ReadIds handles
            // its own errors, so each set is filled independently of the others.
            PeopleCategoryIds result = new PeopleCategoryIds();
            EnsureUnconfirmedTable();
            if (!ConnectToMySqlDatabase(ConnectionAuthorization)) return result;
            try
            {
                ReadIds("SELECT person_id FROM visitors WHERE person_id IS NOT NULL", null, result.Visitors, "visitors");
                ReadIds("SELECT person_id FROM prospects", null, result.Prospects, "prospects");
                ReadIds("SELECT person_id FROM unconfirmed_people", null, result.Unconfirmed, "unconfirmed_people");
                // A null tag name becomes empty and matches only a tag whose name is exactly
                // empty.
                ReadIds(@"SELECT l.person_id FROM person_tag_links l
                            JOIN person_tags t ON t.tag_id = l.tag_id
                            WHERE t.name = @name", tagName ?? string.Empty, result.Tagged, "person_tag_links");
            }
            finally
            {
                DisconnectFromMySqlDatabase();
            }
            return result;
        }

        // A missing table (MySQL 1146) contributes an empty set; any other read error
        // is logged and leaves the set as far as it was read.
        private void ReadIds(string sql, string name, HashSet<int> into, string table)
        {
            // A null name binds no parameter, so sql must not refer to @name; NULL ids are
            // skipped.
            try
            {
                using (MySqlCommand command = new MySqlCommand(sql, MelronorConnection))
                {
                    if (name != null) command.Parameters.AddWithValue("@name", name);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                            if (!reader.IsDBNull(0)) into.Add(reader.GetInt32(0));
                }
            }
            catch (MySqlConnector.MySqlException ex) when (ex.Number == 1146)
            {
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("People filter ids could not be read from " + table + ".", ex);
            }
        }
    }
}
