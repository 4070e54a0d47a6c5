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
}
