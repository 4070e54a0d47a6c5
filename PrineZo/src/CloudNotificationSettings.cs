using System;
using MySqlConnector;

namespace PrineZo;

/// <summary>
/// The church's cloud notification switch. It is kept in the church database (one row), so every
/// PC of the church sees the same answer: while LorleVel™ sends notifications, no PC watches the
/// forms mailbox and approved notifications are handed to cloud dispatch.
/// </summary>
public static class CloudNotificationSettings
{
    /// <summary>
    /// True when cloud sending is on for this church. A database that cannot be read counts as off,
    /// so the PC keeps doing the work itself.
    /// </summary>
    public static bool IsEnabled()
    {
        MySqlConnection? connection = OpenConnection();
        if (connection == null)
        {
            return false;
        }

        try
        {
            EnsureTable(connection);
            using var command = new MySqlCommand("SELECT enabled FROM cloud_notification_settings WHERE setting_id = 1", connection);
            object? value = command.ExecuteScalar();
            return value != null && value != DBNull.Value && Convert.ToInt32(value) != 0;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The cloud notification setting was not read.", ex);
            return false;
        }
        finally
        {
            connection.Dispose();
        }
    }

    /// <summary>True when this PC should watch the forms mailbox itself (cloud sending is off).</summary>
    public static bool ThisPcShouldWatch()
    {
        return !IsEnabled();
    }

    /// <summary>Records whether cloud sending is on for this church. Returns false when it was not saved.</summary>
    public static bool SetEnabled(bool enabled)
    {
        MySqlConnection? connection = OpenConnection();
        if (connection == null)
        {
            return false;
        }

        try
        {
            EnsureTable(connection);
            using var command = new MySqlCommand(
                "INSERT INTO cloud_notification_settings (setting_id, enabled, changed_at_utc) VALUES (1, @enabled, @now) " +
                "ON DUPLICATE KEY UPDATE enabled = @enabled, changed_at_utc = @now",
                connection);
            command.Parameters.AddWithValue("@enabled", enabled ? 1 : 0);
            command.Parameters.AddWithValue("@now", DateTime.UtcNow);
            command.ExecuteNonQuery();
            return true;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The cloud notification setting was not saved.", ex);
            return false;
        }
        finally
        {
            connection.Dispose();
        }
    }

    private static void EnsureTable(MySqlConnection connection)
    {
        using var command = new MySqlCommand(@"
            CREATE TABLE IF NOT EXISTS cloud_notification_settings (
                setting_id TINYINT NOT NULL PRIMARY KEY,
                enabled TINYINT(1) NOT NULL DEFAULT 0,
                changed_at_utc DATETIME NULL
            ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;", connection);
        command.ExecuteNonQuery();
    }

    /// <summary>An own connection, so a read here never closes the shared one.</summary>
    private static MySqlConnection? OpenConnection()
    {
        string authorization = PrineZoDatabase.ConnectionAuthorization;
        if (string.IsNullOrWhiteSpace(authorization))
        {
            return null;
        }

        MySqlConnection connection = TestRun.OpenConnection(authorization);
        try
        {
            connection.Open();
            return connection;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The cloud notification setting could not reach the database.", ex);
            connection.Dispose();
            return null;
        }
    }
}
