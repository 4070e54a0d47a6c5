using MySqlConnector;

namespace PrineZo;

/// <summary>
/// Tries a database sign-in before it is saved: opens the connection and asks "SELECT 1", with an
/// 8-second limit. Null when it works; otherwise a plain reason for the person at the PC.
/// </summary>
public static class DatabaseConnectionProbe
{
    public static string? TryOpen(string? connectionString)
    {
        // No test command reaches a database other than the sample one during a test run.
        if (!TestRun.AllowsOpen(connectionString))
        {
            return "A test run only opens the sample database.";
        }
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            return "The server, database, user and password are all needed.";
        }

        string connect = connectionString!.Trim();
        if (!connect.EndsWith(";", StringComparison.Ordinal))
        {
            connect += ";";
        }
        connect += "Connection Timeout=8;";
        try
        {
            using MySqlConnection connection = TestRun.OpenConnection(connect);
            connection.Open();
            using MySqlCommand command = new("SELECT 1", connection) { CommandTimeout = 8 };
            command.ExecuteScalar();
            return null;
        }
        catch (MySqlException ex)
        {
            SimpleFileLogger.LogWarning("A database sign-in did not open. " + DatabaseProbeMessages.ForMySqlNumber(ex.Number, ex), ex);
            return DatabaseProbeMessages.ForMySqlNumber(ex.Number, ex);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("A database sign-in did not open. " + DatabaseProbeMessages.ForException(ex), ex);
            return DatabaseProbeMessages.ForException(ex);
        }
    }
}
