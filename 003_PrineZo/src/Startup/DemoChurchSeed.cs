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
}
