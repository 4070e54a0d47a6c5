/*
 * Builds a picture of what the database already holds for one import kind, so an import preview
 * can spot rows that repeat or change existing data. Load picks the queries for the given
 * ImportKind: ReadText, ReadColumn and ReadKeys fill the snapshot's name lists and DuplicateKeys,
 * and the per-kind Read...Records methods fill Records, a map from the same key strings to field
 * dictionaries. FoldKeys runs last and passes the name part of stored keys through
 * MembershipText.MatchKey, the same way the record keys were built. Each query has its own
 * try/catch that logs and moves on, so one failing table leaves only its own part empty.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using MySqlConnector;

namespace PrineZo;

public static class GeneralImportLookup
{
    /// <summary>
    /// Returns a snapshot on every path shown. With no connection text it comes back empty. If
    /// opening the connection or a step in the switch throws, the error is logged and whatever was
    /// gathered before the failure is still folded and returned.
    /// </summary>
    public static GeneralImportSnapshot Load(ImportKind kind)
    {
        var snapshot = new GeneralImportSnapshot();
        var connectionText = PrineZoDatabase.ConnectionAuthorization;
        // With no connection text there is nothing to query, so the empty snapshot is returned
        // before any folding.
        if (string.IsNullOrWhiteSpace(connectionText))
        {
            return snapshot;
        }

        try
        {
            using var connection = TestRun.OpenConnection(connectionText);
            connection.Open();
            // A kind with no case here runs no queries, so its snapshot stays empty apart from
            // folding.
            switch (kind)
            {
                case ImportKind.Giving:
                    ReadColumn(connection, snapshot.Funds, "SELECT Name FROM offering_funds");
                    // Giving duplicate keys are the stored fingerprints as they are, with blanks
                    // filtered out. FoldKeys leaves Giving untouched, so these must match preview
                    // fingerprints exactly.
                    ReadColumn(connection, snapshot.DuplicateKeys, "SELECT ImportFingerprint FROM offering_gifts WHERE ImportFingerprint IS NOT NULL AND ImportFingerprint <> ''");
                    ReadGivingRecords(connection, snapshot);
                    break;
                case ImportKind.Children:
                    ReadColumn(connection, snapshot.Classes, "SELECT class_name FROM sunday_school_classes");
                    // The key shape "child:" plus person id is the same one ReadChildRecords uses
                    // for Records, so the two can be looked up together.
                    ReadColumn(connection, snapshot.DuplicateKeys, "SELECT CONCAT('child:', person_id) FROM children WHERE person_id IS NOT NULL AND person_id > 0");
                    ReadChildRecords(connection, snapshot);
                    break;
                case ImportKind.Groups:
                    ReadColumn(connection, snapshot.Classes, "SELECT class_name FROM sunday_school_classes");
                    // ReadKeys uses the third selected column as the key prefix, so the literals
                    // 'enroll' and 'teacher' become "enroll:" and "teacher:" keys with the class
                    // name already folded.
                    ReadKeys(connection, snapshot.DuplicateKeys, @"
                            SELECT c.class_name, e.person_id, 'enroll'
                            FROM sunday_school_enrollment e
                            INNER JOIN sunday_school_classes c ON c.id = e.class_id");
                    ReadKeys(connection, snapshot.DuplicateKeys, @"
                            SELECT c.class_name, t.person_id, 'teacher'
                            FROM sunday_school_teachers t
                            INNER JOIN sunday_school_classes c ON c.id = t.class_id");
                    ReadGroupRecords(connection, snapshot);
                    break;
                case ImportKind.Serving:
                    // The role name goes into the key raw here. FoldKeys later folds the part
                    // between "serve:" and the first '|'.
                    ReadText(connection, snapshot.DuplicateKeys, @"
                            SELECT CONCAT('serve:', r.role_name, '|', DATE_FORMAT(s.serve_date, '%Y-%m-%d'), '|', a.person_id)
                            FROM serving_assignments a
                            INNER JOIN serving_slots s ON s.slot_id = a.slot_id
                            INNER JOIN serving_roles r ON r.role_id = s.role_id");
                    ReadServingRecords(connection, snapshot);
                    break;
                case ImportKind.Attendance:
                    // These two attendance tables are created lazily by their
                    // own repositories. An import preview must work even when
                    // an existing employee has never opened those tabs yet.
                    PrineZoDatabase.Instance.EnsureWorshipAttendanceTables();
                    WorshipHeadcountDatabase.Instance.CreateTable();
                    ReadColumn(connection, snapshot.Classes, "SELECT class_name FROM sunday_school_classes");
                    // Keys read class name, then session date, then person id, in the same order
                    // that ReadAttendanceRows builds for the classattend records.
                    ReadText(connection, snapshot.DuplicateKeys, @"
                            SELECT CONCAT('classattend:', c.class_name, '|', DATE_FORMAT(s.session_date, '%Y-%m-%d'), '|', a.person_id)
                            FROM sunday_school_attendance a
                            INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                            INNER JOIN sunday_school_classes c ON c.id = s.class_id");
                    ReadText(connection, snapshot.DuplicateKeys, @"
                            SELECT CONCAT('visit:', visitor_person_id, '|', DATE_FORMAT(attendance_date, '%Y-%m-%d'))
                            FROM visitor_attendance");
                    ReadText(connection, snapshot.DuplicateKeys, @"
                            SELECT CONCAT('worship:', person_id, '|', DATE_FORMAT(service_date, '%Y-%m-%d'))
                            FROM worship_attendance
                            WHERE service_name = ''");
                    // Headcount keys have no '|', so FoldStoredKey returns them unchanged.
                    ReadText(connection, snapshot.DuplicateKeys, @"
                            SELECT CONCAT('headcount:', DATE_FORMAT(service_date, '%Y-%m-%d'))
                            FROM worship_headcount
                            WHERE service_key = 'sunday-morning' AND campus_key = ''");
                    ReadAttendanceRecords(connection, snapshot);
                    break;
                case ImportKind.Calendar:
                    // Event keys are precise to the minute, so two events with the same name at
                    // different times on one day stay distinct.
                    ReadText(connection, snapshot.DuplicateKeys, @"
                            SELECT CONCAT('event:', event_name, '|', DATE_FORMAT(start_datetime, '%Y-%m-%d %H:%i'))
                            FROM church_events
                            WHERE start_datetime IS NOT NULL");
                    ReadEventRecords(connection, snapshot);
                    break;
            }
        }
        catch (Exception exception)
        {
            // A blank lookup is safe for preview.
            SimpleFileLogger.LogError("Import preview could not read existing records", exception);
        }

        // Runs after the catch, so keys gathered before a failure are folded too.
        FoldKeys(kind, snapshot);
        return snapshot;
    }

    // Fold the name half of every serving, attendance, and calendar key
    // to its canonical form so the stored keys and the preview records
    // compare the same way.
    private static void FoldKeys(
        ImportKind kind,
        GeneralImportSnapshot snapshot)
    {
        // Giving and Children keys hold no name to fold, so they leave here.
        if (kind is not (ImportKind.Serving or ImportKind.Attendance
            or ImportKind.Calendar or ImportKind.Groups))
        {
            return;
        }

        // Group keys are already built with the match key.
        if (kind == ImportKind.Groups)
        {
            return;
        }

        // Replaces entries in place, which keeps the list's order and length.
        for (var index = 0; index < snapshot.DuplicateKeys.Count; index++)
        {
            snapshot.DuplicateKeys[index] =
                FoldStoredKey(snapshot.DuplicateKeys[index]);
        }
    }

    /// <summary>
    /// Only the text between the first ':' and the first '|' is folded. A key with no '|', or no
    /// ':' in its first segment, comes back unchanged, and null becomes empty. Example:
    /// 'serve:Greeters|YYYY-MM-DD|42' splits into three parts with prefix 'serve:' and name
    /// 'Greeters', and is rejoined as 'serve:' + MatchKey('Greeters') + '|YYYY-MM-DD|42'. A colon
    /// inside a later segment, such as an event's time, is never touched.
    /// </summary>
    private static string FoldStoredKey(string key)
    {
        var parts = (key ?? string.Empty).Split('|');
        if (parts.Length < 2)
        {
            return key ?? string.Empty;
        }

        var separator = parts[0].IndexOf(':');
        if (separator < 0)
        {
            return key ?? string.Empty;
        }

        var prefix = parts[0][..(separator + 1)];
        var name = parts[0][(separator + 1)..];

        parts[0] = prefix + MembershipText.MatchKey(name);
        return string.Join("|", parts);
    }

    /// <summary>
    /// Rows without a name or start time are skipped. If two events fold to the same name at the
    /// same minute, the later row overwrites the earlier one in Records.
    /// </summary>
    private static void ReadEventRecords(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot)
    {
        try
        {
            using var command = new MySqlCommand(
                    @"
                SELECT event_name,
                       DATE_FORMAT(start_datetime, '%Y-%m-%d %H:%i'),
                       DATE_FORMAT(end_datetime, '%Y-%m-%d %H:%i'),
                       IFNULL(location, ''),
                       IFNULL(description, '')
                FROM church_events
                WHERE start_datetime IS NOT NULL",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                var start = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                if (name.Length == 0 || start.Length == 0)
                {
                    continue;
                }

                // Folded with the same function FoldKeys applies to DuplicateKeys, so a preview
                // key finds both the duplicate entry and these details.
                var key = FoldStoredKey("event:" + name + "|" + start);
                snapshot.Records[key] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["EventName"] = name,
                    ["Start"] = start,
                    ["End"] = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                    ["Location"] = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                    ["Description"] = reader.IsDBNull(4) ? string.Empty : reader.GetString(4)
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped event details", exception);
        }
    }

    /// <summary>
    /// The join to allocations returns one row per allocation, so a gift split across funds shows
    /// up several times. The ContainsKey check keeps only the first row's fund for each
    /// fingerprint.
    /// </summary>
    private static void ReadGivingRecords(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot)
    {
        try
        {
            using var command = new MySqlCommand(
                    @"
                SELECT g.ImportFingerprint,
                       DATE_FORMAT(b.OfferingDate, '%Y-%m-%d'),
                       g.Amount,
                       IFNULL(f.Name, ''),
                       IFNULL(g.GiftType, ''),
                       IFNULL(g.CheckNumber, ''),
                       IFNULL(g.Notes, '')
                FROM offering_gifts g
                LEFT JOIN offering_batches b ON b.BatchId = g.BatchId
                LEFT JOIN offering_gift_allocations a ON a.GiftId = g.GiftId
                LEFT JOIN offering_funds f ON f.FundId = a.FundId
                WHERE g.ImportFingerprint IS NOT NULL AND g.ImportFingerprint <> ''",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var key = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                if (key.Length == 0 || snapshot.Records.ContainsKey(key))
                {
                    continue;
                }

                // A null amount becomes "0.00". The invariant "0.00" format gives, for example,
                // 12.5 -> "12.50", with a dot whatever the machine culture.
                var amount = reader.IsDBNull(2) ? 0m : reader.GetDecimal(2);
                snapshot.Records[key] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["GiftDate"] = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                    ["Amount"] = amount.ToString(
                        "0.00",
                        CultureInfo.InvariantCulture),
                    ["Fund"] = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                    ["Method"] = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                    ["CheckNumber"] = reader.IsDBNull(5) ? string.Empty : reader.GetString(5),
                    ["Notes"] = reader.IsDBNull(6) ? string.Empty : reader.GetString(6)
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped gift details", exception);
        }
    }

    /// <summary>
    /// The SQL already drops rows with no person id or an id of zero or less. The empty check below
    /// only guards the string conversion.
    /// </summary>
    private static void ReadChildRecords(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot)
    {
        try
        {
            using var command = new MySqlCommand(
                    @"
                SELECT c.person_id,
                       IFNULL(c.allergies, ''),
                       IFNULL(c.medical, ''),
                       IFNULL(c.child_first_name, ''),
                       IFNULL(c.child_last_name, ''),
                       IFNULL(s.class_name, '')
                FROM children c
                LEFT JOIN sunday_school_classes s ON s.id = c.sunday_school_class_id
                WHERE c.person_id IS NOT NULL AND c.person_id > 0",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var personId = Convert.ToString(
                    reader.GetValue(0),
                    CultureInfo.InvariantCulture) ?? string.Empty;
                if (personId.Length == 0)
                {
                    continue;
                }

                // If several child rows share a person id, the last one read wins.
                snapshot.Records["child:" + personId] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["Allergies"] = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                    ["Medical"] = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                    ["FirstName"] = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                    ["LastName"] = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                    ["ClassName"] = reader.IsDBNull(5) ? string.Empty : reader.GetString(5)
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped child details", exception);
        }
    }

    /// <summary>
    /// Runs two passes, enrollments and then teachers, each in its own try. A failure in one pass
    /// still keeps the other pass's records.
    /// </summary>
    private static void ReadGroupRecords(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot)
    {
        try
        {
            using var command = new MySqlCommand(
                    @"
                SELECT c.class_name, e.person_id
                FROM sunday_school_enrollment e
                INNER JOIN sunday_school_classes c ON c.id = e.class_id",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var groupName = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                var personId = reader.IsDBNull(1)
                    ? string.Empty
                    : Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture) ?? string.Empty;
                if (groupName.Length == 0 || personId.Length == 0)
                {
                    continue;
                }

                // Same "enroll:" + folded class name + "|" + id shape that ReadKeys produces for
                // DuplicateKeys.
                var key = "enroll:" + MembershipText.MatchKey(groupName) + "|" + personId;
                snapshot.Records[key] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["GroupName"] = groupName,
                    ["Role"] = "Member"
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped class enrollment details", exception);
        }

        try
        {
            using var command = new MySqlCommand(
                    @"
                SELECT c.class_name, t.person_id, IFNULL(t.role, '')
                FROM sunday_school_teachers t
                INNER JOIN sunday_school_classes c ON c.id = t.class_id",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var groupName = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                var personId = reader.IsDBNull(1)
                    ? string.Empty
                    : Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture) ?? string.Empty;
                var role = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                if (groupName.Length == 0 || personId.Length == 0)
                {
                    continue;
                }

                // Teacher keys use their own prefix, so a person who is both member and teacher of
                // a class gets two separate records.
                var key = "teacher:" + MembershipText.MatchKey(groupName) + "|" + personId;
                snapshot.Records[key] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["GroupName"] = groupName,
                    ["Role"] = role.Length == 0 ? "Leader" : role
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped class leader details", exception);
        }
    }

    /// <summary>
    /// The team shown in the preview is the serving role name. Rows missing a role, date or person
    /// are skipped.
    /// </summary>
    private static void ReadServingRecords(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot)
    {
        try
        {
            using var command = new MySqlCommand(
                    @"
                SELECT r.role_name,
                       DATE_FORMAT(s.serve_date, '%Y-%m-%d'),
                       a.person_id,
                       IFNULL(a.note, '')
                FROM serving_assignments a
                INNER JOIN serving_slots s ON s.slot_id = a.slot_id
                INNER JOIN serving_roles r ON r.role_id = s.role_id",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var team = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                var date = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                var personId = reader.IsDBNull(2)
                    ? string.Empty
                    : Convert.ToString(reader.GetValue(2), CultureInfo.InvariantCulture) ?? string.Empty;
                if (team.Length == 0 || date.Length == 0 || personId.Length == 0)
                {
                    continue;
                }

                // Folded here so the key matches the serve entries in DuplicateKeys after FoldKeys
                // has run.
                var key = FoldStoredKey("serve:" + team + "|" + date + "|" + personId);
                snapshot.Records[key] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["Team"] = team,
                    ["ServeDate"] = date,
                    ["Notes"] = reader.IsDBNull(3) ? string.Empty : reader.GetString(3)
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped serving details", exception);
        }
    }

    /// <summary>
    /// Three shared-layout reads go through ReadAttendanceRows, where the prefix picks how the
    /// columns are read. Headcounts have no person column, so they are read separately below.
    /// </summary>
    private static void ReadAttendanceRecords(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot)
    {
        ReadAttendanceRows(
            connection,
            snapshot,
            @"
                SELECT c.class_name,
                       DATE_FORMAT(s.session_date, '%Y-%m-%d'),
                       a.person_id,
                       IF(a.present <> 0, '1', '0')
                FROM sunday_school_attendance a
                INNER JOIN sunday_school_sessions s ON s.session_id = a.session_id
                INNER JOIN sunday_school_classes c ON c.id = s.class_id",
            "classattend",
            true);
        // Visitor rows carry no present flag, so hasPresent is false. The third column holds the
        // comments text.
        ReadAttendanceRows(
            connection,
            snapshot,
            @"
                SELECT CAST(visitor_person_id AS CHAR),
                       DATE_FORMAT(attendance_date, '%Y-%m-%d'),
                       IFNULL(comments, '')
                FROM visitor_attendance",
            "visit",
            false);
        ReadAttendanceRows(
            connection,
            snapshot,
            @"
                SELECT CAST(person_id AS CHAR),
                       DATE_FORMAT(service_date, '%Y-%m-%d'),
                       IFNULL(service_name, ''),
                       IF(present <> 0, '1', '0')
                FROM worship_attendance
                WHERE service_name = ''",
            "worship",
            true);
        // Only sunday-morning headcounts with an empty campus_key are read, the same filter used
        // for the headcount duplicate keys.
        try
        {
            using var command = new MySqlCommand(
                    @"
                    SELECT DATE_FORMAT(service_date, '%Y-%m-%d'), IFNULL(headcount, 0)
                    FROM worship_headcount
                    WHERE service_key = 'sunday-morning' AND campus_key = ''",
                    connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var date = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                if (date.Length == 0)
                {
                    continue;
                }

                // The SQL already turns a null headcount into 0. The IsDBNull check is a second
                // guard before Convert.ToInt32.
                var count = reader.IsDBNull(1)
                    ? 0
                    : Convert.ToInt32(reader.GetValue(1), CultureInfo.InvariantCulture);
                snapshot.Records["headcount:" + date] = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["AttendDate"] = date,
                    ["Headcount"] = count.ToString(CultureInfo.InvariantCulture)
                };
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped headcount details", exception);
        }
    }

    /// <summary>
    /// Columns 0 and 1 must both be non-empty. What columns 2 and 3 mean depends on prefix, and any
    /// prefix other than classattend or visit is read as worship.
    /// </summary>
    private static void ReadAttendanceRows(
        MySqlConnection connection,
        GeneralImportSnapshot snapshot,
        string sql,
        string prefix,
        bool hasPresent)
    {
        try
        {
            using var command = new MySqlCommand(sql, connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var person = reader.IsDBNull(0)
                    ? string.Empty
                    : Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture) ?? string.Empty;
                var date = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                if (person.Length == 0 || date.Length == 0)
                {
                    continue;
                }

                string key;
                var values = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    ["AttendDate"] = date
                };
                // In the classattend query, column 0 is the class name and column 2 is the person
                // id. So the key reads classattend:class|date|person, the order used by the stored
                // duplicate keys, and ClassName takes column 0.
                if (prefix == "classattend")
                {
                    var group = reader.IsDBNull(2)
                        ? string.Empty
                        : Convert.ToString(reader.GetValue(2), CultureInfo.InvariantCulture) ?? string.Empty;
                    if (group.Length == 0)
                    {
                        continue;
                    }

                    key = FoldStoredKey(
                        "classattend:" + person + "|" + date + "|" + group);
                    values["ClassName"] = person;
                    // The SQL yields '1' or '0'. A null reads as present.
                    values["Present"] = reader.IsDBNull(3)
                        ? "1"
                        : reader.GetString(3);
                }
                else if (prefix == "visit")
                {
                    // Visit keys use the visitor id and date. The comments text from column 2 is
                    // stored under ServiceName.
                    key = "visit:" + person + "|" + date;
                    values["ServiceName"] = reader.IsDBNull(2)
                        ? string.Empty
                        : reader.GetString(2);
                }
                else
                {
                    var serviceName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                    key = "worship:" + person + "|" + date;
                    values["ServiceName"] = serviceName;
                    // Present falls back to "1" when the query has no flag column or the flag is
                    // null.
                    values["Present"] = hasPresent && !reader.IsDBNull(3)
                        ? reader.GetString(3)
                        : "1";
                }

                // A later row with the same key replaces an earlier one.
                snapshot.Records[key] = values;
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped " + prefix + " details", exception);
        }
    }

    /// <summary>
    /// Expects three columns: name, person id and key prefix. Rows missing a name or person id are
    /// skipped. An empty prefix still yields a key that starts with ':'.
    /// </summary>
    private static void ReadKeys(
        MySqlConnection connection,
        List<string> target,
        string sql)
    {
        try
        {
            using var command = new MySqlCommand(sql, connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                var personId = reader.IsDBNull(1)
                    ? string.Empty
                    : Convert.ToString(reader.GetValue(1), CultureInfo.InvariantCulture) ?? string.Empty;
                var kind = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                if (name.Length > 0 && personId.Length > 0)
                {
                    target.Add(kind + ":" + MembershipText.MatchKey(name) + "|" + personId);
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped a lookup", exception);
        }
    }

    /// <summary>
    /// Just forwards to ReadText. The first column of every row is treated as a plain value.
    /// </summary>
    private static void ReadColumn(
        MySqlConnection connection,
        List<string> target,
        string sql)
    {
        ReadText(connection, target, sql);
    }

    /// <summary>
    /// Reads only the first column. Nulls and empty strings are skipped, while repeated values are
    /// kept. Numbers are converted with the invariant culture, so a person id inside a key never
    /// picks up local digit grouping.
    /// </summary>
    private static void ReadText(
        MySqlConnection connection,
        List<string> target,
        string sql)
    {
        try
        {
            using var command = new MySqlCommand(sql, connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (reader.IsDBNull(0))
                {
                    continue;
                }

                var value = Convert.ToString(
                    reader.GetValue(0),
                    CultureInfo.InvariantCulture) ?? string.Empty;
                if (value.Length > 0)
                {
                    target.Add(value);
                }
            }
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("Import preview skipped a lookup", exception);
        }
    }
}
