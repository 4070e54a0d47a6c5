using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using MySqlConnector;

namespace PrineZo;

// A test run starts LorleVel against a sample database named
// lorlevel_test_run. Nothing here connects to a church server, Tithely, or a
// mail server.
public static class TestRun
{
    /// <summary>
    /// Switches are matched without regard to case.
    /// </summary>
    public const string Switch = "--test-run";
    public const string DatabaseName = "lorlevel_test_run";
    public const string Server = "127.0.0.1";

    /// <summary>
    /// Set only by Arm. It is never cleared in this code, so a run stays in test mode until the
    /// process exits.
    /// </summary>
    public static bool IsActive { get; private set; }
    public static string SampleConnection { get; private set; } = string.Empty;

    public static bool HasSwitch(IReadOnlyList<string>? args)
    {
        if (args == null)
        {
            return false;
        }
        foreach (var arg in args)
        {
            if (string.Equals(arg, Switch, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    public static void Arm()
    {
        IsActive = true;
        SimpleFileLogger.LogInfo("Test run is on. LorleVel will use the sample database " + DatabaseName + " on this PC and will not open the church database.");
    }

    // The only database this copy may open. Called once, when the sample is ready.
    public static void HoldSample(string connectionString)
    {
        if (!NamesSampleDatabase(connectionString))
        {
            // Any connection that is not lorlevel_test_run on a loopback server is rejected here,
            // so SampleConnection never holds anything else.
            throw new InvalidOperationException("Test run refused a connection that is not " + DatabaseName + ".");
        }
        SampleConnection = connectionString;
    }

    // True when this connection may be opened. A test run refuses every other
    // database, including one chosen on the Database page.
    public static bool AllowsOpen(string? connectionString)
    {
        // Outside a test run every connection is allowed. The checks below apply only while
        // IsActive is true.
        if (!IsActive)
        {
            return true;
        }
        if (!NamesSampleDatabase(connectionString))
        {
            return false;
        }
        try
        {
            var builder = new MySqlConnectionStringBuilder(connectionString!);
            // Even a loopback connection named lorlevel_test_run is refused if it matches the
            // church's own built-in database.
            if (ChurchTenantService.IsBuiltInDatabase(builder.Server, builder.Database))
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Test run could not check the church database name.", ex);
            // If the connection cannot be checked, it is refused.
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only for a loopback server and the sample database name. Empty strings and strings that
    /// fail to parse give false.
    /// </summary>
    public static bool NamesSampleDatabase(string? connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            return false;
        }
        try
        {
            var builder = new MySqlConnectionStringBuilder(connectionString);
            return ChurchTenantService.IsLoopbackServer(builder.Server)
                && string.Equals(builder.Database, DatabaseName, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    // The one way a test run opens MySQL. Opening any other connection stops the
    // run rather than writing to the wrong database.
    public static MySqlConnection OpenConnection(string connectionString)
    {
        if (!AllowsOpen(connectionString))
        {
            SimpleFileLogger.LogError("Test run refused a connection that is not " + DatabaseName + ".", null);
            throw new InvalidOperationException("Test run does not open the church database.");
        }
        return new MySqlConnection(connectionString);
    }

    /// <summary>
    /// Returns false and prints nothing when document is null or a test run is active. Otherwise it
    /// prints and returns true.
    /// </summary>
    public static bool TryPrint(PrintDocument? document)
    {
        if (document == null)
        {
            return false;
        }
        if (IsActive)
        {
            SimpleFileLogger.LogInfo(Strings.Get("TestRun_PrintBlocked"));
            return false;
        }
        document.Print();
        return true;
    }
}
