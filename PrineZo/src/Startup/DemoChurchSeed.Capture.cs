using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Before the screenshot pass the demo church's roster and prayer list are cut down to the
/// fictional entries, so no real name typed into the demo church appears in the pictures. An
/// entry is fictional when its person's address is at one of the example domains the samples
/// use (example.org, example.com, example.net). Nothing is touched unless the open database is
/// the demo church's.
/// </summary>
public static partial class DemoChurchSeed
{
    private const string FictionalAddress =
        "(Email LIKE '%@example.org' OR Email LIKE '%@example.com' OR Email LIKE '%@example.net')";

    /// <summary>Removes every person of the demo church who is not on the fictional roster and has no sign-in.</summary>
    public static void KeepDemoRosterOnly()
    {
        // People with a sign-in stay: removing them would remove the demo church's accounts,
        // the administrator the screenshot pass signs in as among them.
        RunOnDemoDatabase("roster", "DELETE FROM people WHERE (Email IS NULL OR NOT " + FictionalAddress + ") "
            + "AND PersonId NOT IN (SELECT person_id FROM users)");
    }

    /// <summary>Removes every prayer request of the demo church that is not from a fictional person.</summary>
    public static void KeepSamplePrayerOnly()
    {
        RunOnDemoDatabase("prayer list",
            "DELETE FROM prayer_requests WHERE person_id IS NULL OR person_id NOT IN "
            + "(SELECT PersonId FROM people WHERE " + FictionalAddress + ")");
    }

    private static void RunOnDemoDatabase(string what, string sql)
    {
        if (!OpenDatabaseIsTheDemoChurch())
        {
            return;
        }
        try
        {
            using var connection = new MySqlConnection(PrineZoDatabase.PrepareConnectionString(PrineZoDatabase.ConnectionAuthorization));
            connection.Open();
            using MySqlTransaction transaction = connection.BeginTransaction();
            using var command = new MySqlCommand(sql, connection, transaction);
            int removed = command.ExecuteNonQuery();
            transaction.Commit();
            SimpleFileLogger.LogInfo($"Demo church {what}: {removed} entries that are not fictional were removed for the screenshot pass.");
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError($"Could not cut the demo church's {what} down to its fictional entries.", ex);
        }
    }
}
