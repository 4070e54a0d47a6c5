using MySqlConnector;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// The demo church the screenshot pass works in: a church profile other than the built-in one
/// whose database is lorlevel_grace_demo (the rule ChurchTenantService.StoreGraceIdentity uses).
/// Its database signs in on the password alone, so no real church is ever treated this way.
/// </summary>
public static partial class DemoChurchSeed
{
    public const string DemoDatabaseName = "lorlevel_grace_demo";

    public static bool IsDemoTenant(ChurchTenant tenant)
    {
        return tenant != null
            && tenant.Id != ChurchTenantService.MelronorTenantId
            && string.Equals((tenant.DatabaseName ?? string.Empty).Trim(), DemoDatabaseName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The active church is the demo church and its connection opens the demo database.</summary>
    public static bool OpenDatabaseIsTheDemoChurch()
    {
        try
        {
            ChurchTenantService churches = ChurchTenantService.Instance;
            if (!IsDemoTenant(churches.Current))
            {
                return false;
            }
            string connection = PrineZoDatabase.ConnectionAuthorization;
            if (string.IsNullOrWhiteSpace(connection))
            {
                return false;
            }
            string database = new MySqlConnectionStringBuilder(connection).Database ?? string.Empty;
            return string.Equals(database.Trim(), DemoDatabaseName, StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>An administrator signed in to the demo church.</summary>
    public static bool IsDemoAdministrator(CurrentUser user)
    {
        return user != null && user.IsAdmin && OpenDatabaseIsTheDemoChurch();
    }

    /// <summary>
    /// Signs in as the demo church's first active administrator with app access, without a
    /// password or second step. Refused unless the open database is the demo church's, so no
    /// real church is ever entered this way. <paramref name="error"/> is empty on success.
    /// </summary>
    public static bool TrySignInAdmin(out string error)
    {
        error = string.Empty;
        if (!OpenDatabaseIsTheDemoChurch())
        {
            error = Strings.Capture_DemoConnectionWrong;
            return false;
        }

        var roles = new RolesDatabase();
        foreach (UsersDatabase.User user in new UsersDatabase().GetAllUsers())
        {
            if (!user.IsActive || !user.AppAccess || user.RoleId is null)
            {
                continue;
            }
            var role = roles.GetRoleById(user.RoleId.Value);
            if (role is null || !role.Value.IsAdmin)
            {
                continue;
            }
            CurrentUser? signedIn = AuthService.Instance.FinishAfterSetup(user.UserId, rememberThisPc: false);
            if (signedIn != null)
            {
                return true;
            }
        }

        error = Strings.Capture_DemoSignInFailed;
        return false;
    }

    /// <summary>
    /// The demo church's events in one month from its church_events table, as calendar lines
    /// (<see cref="DemoCalendarSamples.EventLine"/>), in start order. Empty outside the demo
    /// database or when the table cannot be read, so the caller falls back to the samples.
    /// </summary>
    public static IReadOnlyList<DemoCalendarEntry> LoadMonthEntries(int year, int month)
    {
        var entries = new List<DemoCalendarEntry>();
        if (year < 2000 || month < 1 || month > 12 || !OpenDatabaseIsTheDemoChurch())
        {
            return entries;
        }
        try
        {
            var first = new DateTime(year, month, 1);
            using var connection = new MySqlConnection(PrineZoDatabase.PrepareConnectionString(PrineZoDatabase.ConnectionAuthorization));
            connection.Open();
            using var command = new MySqlCommand(
                "SELECT event_name, start_datetime FROM church_events " +
                "WHERE start_datetime >= @from AND start_datetime < @to ORDER BY start_datetime", connection);
            command.Parameters.AddWithValue("@from", first);
            command.Parameters.AddWithValue("@to", first.AddMonths(1));
            using MySqlDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (reader.IsDBNull(1))
                {
                    continue;
                }
                string name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0).Trim();
                DateTime start = reader.GetDateTime(1);
                entries.Add(new DemoCalendarEntry { Day = start.Day, Text = DemoCalendarSamples.EventLine(name, start) });
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not read the demo church's calendar for the preview.", ex);
            entries.Clear();
        }
        return entries;
    }
}
