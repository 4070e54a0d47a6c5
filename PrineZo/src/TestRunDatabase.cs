/*
 * Prepares the sample MySQL database for a test run and adds starter rows. Ensure reads the saved
 * local login, creates the database on the loopback server, and builds a connection string that
 * names it. It then opens that string through TestRun.OpenConnection and confirms that SELECT
 * DATABASE() returns the sample name before handing it to TestRun.HoldSample. Seed depends on that
 * stored string: it checks the open database again and inserts a family, a person, and a worship
 * plan with one item, each only into an empty table. Ensure reports failures through message; Seed
 * logs them and carries on.
 */
using System;
using System.Data.Common;
using System.Globalization;
using MySqlConnector;

namespace PrineZo;

// Creates and seeds the sample database a test run uses. It uses only a MySQL
// login already kept on this PC, such as root on 127.0.0.1. It never connects to
// a server named on the Database page and never touches the church database.
public static class TestRunDatabase
{
    // True when the sample database is ready. When it is not, message says why.
    public static bool Ensure(out string message)
    {
        // Each return path sets message. When no test run is active, this returns failure without
        // contacting MySQL.
        message = string.Empty;
        if (!TestRun.IsActive)
        {
            message = Strings.Get("TestRun_DatabaseFailed");
            return false;
        }

        string user, password, sample;
        uint port;
        string failure;
        // failure holds TryFindLocalLogin's generic failure text when no usable login is saved.
        if (!TryFindLocalLogin(out user, out password, out port, out failure))
        {
            message = failure;
            return false;
        }

        try
        {
            // Creation must come first, because the sample connection string names a database that
            // may not exist yet.
            CreateDatabase(user, password, port);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Test run could not create the sample database.", ex);
            message = Strings.Get("TestRun_DatabaseFailed") + " " + ex.Message;
            return false;
        }

        sample = SampleConnection(user, password, port);
        // The built string is checked for a loopback host and the sample name before anything
        // opens it.
        if (!TestRun.NamesSampleDatabase(sample))
        {
            message = Strings.Get("TestRun_DatabaseFailed");
            return false;
        }

        try
        {
            // OpenConnection throws when AllowsOpen rejects the string. The catch below reports
            // that like any other open failure.
            using var connection = TestRun.OpenConnection(sample);
            connection.Open();
            using var confirm = new MySqlCommand("SELECT DATABASE()", connection);
            // A null result, when no database is selected, becomes an empty string and fails the
            // name check.
            var name = Convert.ToString(confirm.ExecuteScalar(), CultureInfo.InvariantCulture) ?? string.Empty;
            if (!string.Equals(name, TestRun.DatabaseName, StringComparison.OrdinalIgnoreCase))
            {
                message = Strings.Get("TestRun_DatabaseFailed");
                SimpleFileLogger.LogError("Test run opened " + name + " instead of " + TestRun.DatabaseName + ".", null);
                return false;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Test run could not open the sample database.", ex);
            message = Strings.Get("TestRun_DatabaseFailed") + " " + ex.Message;
            return false;
        }

        // AllowsOpen adds the built-in church database check on top of the name check. HoldSample
        // checks only the name, so this rejection has to happen before it.
        if (!TestRun.AllowsOpen(sample))
        {
            message = Strings.Get("TestRun_DatabaseFailed");
            SimpleFileLogger.LogError("Test run refused the sample connection because it matches the church database.", null);
            return false;
        }

        // HoldSample throws on a string that fails the name check, and that check has already
        // passed at this point.
        TestRun.HoldSample(sample);
        SimpleFileLogger.LogInfo("Test run is using " + TestRun.DatabaseName + " on " + TestRun.Server + ".");
        message = string.Empty;
        return true;
    }

    // Adds one fictional person and one fictional worship plan when the sample
    // has none yet.
    public static void Seed()
    {
        // Until Ensure succeeds, SampleConnection is empty, so AllowsOpen refuses it and Seed
        // returns without connecting.
        if (!TestRun.IsActive || !TestRun.AllowsOpen(TestRun.SampleConnection))
        {
            return;
        }
        try
        {
            using var connection = TestRun.OpenConnection(TestRun.SampleConnection);
            connection.Open();
            using var confirm = new MySqlCommand("SELECT DATABASE()", connection);
            var name = Convert.ToString(confirm.ExecuteScalar(), CultureInfo.InvariantCulture) ?? string.Empty;
            if (!string.Equals(name, TestRun.DatabaseName, StringComparison.OrdinalIgnoreCase))
            {
                SimpleFileLogger.LogError("Test run did not seed because the open database was " + name + ".", null);
                return;
            }
            // People are seeded before the plan. An exception in SeedPeople skips SeedPlan and is
            // logged below.
            SeedPeople(connection);
            SeedPlan(connection);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Test run could not finish the sample rows.", ex);
        }
    }

    /// <summary>
    /// Connects with no database selected, because lorlevel_test_run may not exist yet.
    /// </summary>
    private static void CreateDatabase(string user, string password, uint port)
    {
        // The timeout is in seconds. No Database is set, so the session opens with none selected.
        var builder = new MySqlConnectionStringBuilder
        {
            Server = TestRun.Server,
            Port = port,
            UserID = user,
            Password = password,
            SslMode = MySqlSslMode.None,
            AllowPublicKeyRetrieval = true,
            ConnectionTimeout = 8
        };
        // This login is only for the sample database on this PC.
        if (!ChurchTenantService.IsLoopbackServer(builder.Server))
        {
            // Server was just set to TestRun.Server, so this throws only if IsLoopbackServer
            // rejects that address.
            throw new InvalidOperationException("The sample database is created only on this PC.");
        }
        using (var connection = new MySqlConnection(builder.ConnectionString))
        {
            connection.Open();
            // IF NOT EXISTS leaves an existing sample database and its rows in place on later
            // runs.
            using var create = new MySqlCommand("CREATE DATABASE IF NOT EXISTS " + TestRun.DatabaseName + " CHARACTER SET utf8mb4", connection);
            create.ExecuteNonQuery();
        }
    }

    private static string SampleConnection(string user, string password, uint port)
    {
        var builder = new MySqlConnectionStringBuilder
        {
            Server = TestRun.Server,
            Port = port,
            UserID = user,
            Password = password,
            Database = TestRun.DatabaseName,
            SslMode = MySqlSslMode.None,
            AllowPublicKeyRetrieval = true,
            CharacterSet = "utf8mb4",
            ConnectionTimeout = 8
        };
        return builder.ConnectionString;
    }

    // Finds a MySQL login that already works on this PC. Tries root first, then
    // the local account kept with it.
    private static bool TryFindLocalLogin(out string user, out string password, out uint port, out string error)
    {
        // Every out value gets a default before the lookup, and the port starts at the standard
        // MySQL 3306.
        user = string.Empty;
        password = string.Empty;
        port = 3306;
        error = Strings.Get("TestRun_DatabaseFailed");
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath);
        // HostOnly strips a trailing port, so a saved "localhost:3307" is compared as "localhost".
        if (local == null || !ChurchTenantService.IsLoopbackServer(HostOnly(local.Server)))
        {
            return false;
        }
        // A saved port of 0 or below becomes 3306, while 3307 stays 3307.
        port = (uint)(local.Port <= 0 ? 3306 : local.Port);
        // The root password wins whenever it is present. The other account is used only when both
        // its user and password are non-blank; the user is trimmed and the password is not.
        if (!string.IsNullOrWhiteSpace(local.RootPassword))
        {
            user = "root";
            password = local.RootPassword;
            error = string.Empty;
            return true;
        }
        if (!string.IsNullOrWhiteSpace(local.User) && !string.IsNullOrWhiteSpace(local.Password))
        {
            user = local.User.Trim();
            password = local.Password;
            error = string.Empty;
            return true;
        }
        return false;
    }

    private static void SeedPeople(MySqlConnection connection)
    {
        // Only the people table is counted, so if people is empty a new family is added even when
        // families already has rows.
        if (Count(connection, "people") > 0)
        {
            return;
        }
        using (var insert = new MySqlCommand("INSERT INTO families (FamilyName, Address, City, State, Zip, Country, HomePhone, IsIncludedInDirectory, IncludeNameInDirectory)\r\n                  VALUES ('Marlowe', '100 Example Avenue', 'Sampletown', 'GA', '00000', 'Example', '(555) 010-2000', 1, 1)", connection))
        {
            insert.ExecuteNonQuery();
            // LastInsertedId is the new family's key, which becomes @family so the person row
            // points at that family.
            var family = (int)insert.LastInsertedId;
            using var person = new MySqlCommand("INSERT INTO people (FamilyId, FirstName, LastName, PreferredName, Email, CellPhone, FamilyRole, Comments, CreatedAt)\r\n                  VALUES (@family, 'Helen', 'Marlowe', 'Helen', 'helen.marlowe@example.org', '(555) 010-2001', 'Member', 'Fictional person for a test run', CURRENT_TIMESTAMP)", connection);
            person.Parameters.AddWithValue("@family", family);
            person.ExecuteNonQuery();
            SimpleFileLogger.LogInfo("Test run seeded one fictional person.");
        }
    }

    private static void SeedPlan(MySqlConnection connection)
    {
        if (Count(connection, "worship_plans") > 0)
        {
            return;
        }
        // This is the coming Sunday, or today if today is Sunday. On Wednesday (DayOfWeek 3) it
        // adds (7-3)%7 = 4 days; on Saturday (6) it adds 1; on Sunday (0) it adds 0.
        var sunday = DateTime.Today.AddDays((7 - (int)DateTime.Today.DayOfWeek) % 7);
        using var plan = new MySqlCommand("INSERT INTO worship_plans\r\n                    (service_date, service_name, done, count_copies, count_streaming, count_other, updated_at)\r\n                  VALUES (@day, 'Sunday morning', 0, 0, 0, 0, @updated)", connection);
        plan.Parameters.AddWithValue("@day", sunday.Date);
        plan.Parameters.AddWithValue("@updated", DateTime.Now);
        plan.ExecuteNonQuery();
        // The new plan's key links the single header item, which has sort order 1, to this plan.
        var planId = (int)plan.LastInsertedId;
        using var item = new MySqlCommand("INSERT INTO worship_plan_items\r\n                    (plan_id, sort_order, kind, title, note, song_id, person_id, scripture, song_key, ccli_number, start_minutes, arrangement_id, video_json, item_json, generated_deck_id, duration_seconds)\r\n                  VALUES (@plan, 1, 'header', 'Service', '', 0, 0, '', '', '', NULL, 0, NULL, NULL, 0, 0)", connection);
        item.Parameters.AddWithValue("@plan", planId);
        item.ExecuteNonQuery();
        SimpleFileLogger.LogInfo("Test run seeded one fictional worship plan.");
    }

    private static int Count(MySqlConnection connection, string table)
    {
        using var command = new MySqlCommand("SELECT COUNT(*) FROM " + table, connection);
        return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
    }

    private static string HostOnly(string server)
    {
        var value = (server ?? string.Empty).Trim();
        var colon = value.LastIndexOf(':');
        if (colon > 0 && int.TryParse(value[(colon + 1)..], NumberStyles.None, CultureInfo.InvariantCulture, out _))
        {
            return value[..colon];
        }
        return value;
    }
}
