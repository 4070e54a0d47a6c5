using System.Globalization;
using System.IO;
using System.Text;
using MySqlConnector;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// Brings a church's database and folders to what the program expects: every feature's tables
/// (<see cref="PrineZoDatabase.EnsureAllFeatureTables"/>), the Administrator role, and the
/// church's shared folders. Each step is logged and one failed step never stops the next.
/// </summary>
public static class ChurchDatabaseBootstrap
{
    public const string ProfileNoteFileName = "church-profile.txt";

    /// <summary>Creates missing tables and columns of the active church's database.</summary>
    public static void ApplyStartupSchema()
    {
        if (!PrineZoDatabase.HasConnection)
        {
            PrineZoDatabase.NoteMissingConnection("ChurchDatabaseBootstrap.ApplyStartupSchema");
            return;
        }

        PrineZoDatabase.Instance.EnsureAllFeatureTables();
        Step("First administrator", SecurityInitializer.SeedAdminIfNeeded);
        HostedWebsiteGrantSync.TryAfterSchema();
        SelfHostedWebsiteGrantSync.TryAfterSchema();
    }

    /// <summary>How many tables the active church's database holds; 0 when it cannot be read.</summary>
    public static int CountTables()
    {
        PrineZoDatabase database = PrineZoDatabase.Instance;
        if (!database.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization))
        {
            return 0;
        }
        try
        {
            using var command = new MySqlCommand(
                "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()",
                PrineZoDatabase.MelronorConnection);
            object result = command.ExecuteScalar();
            return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The church database's tables could not be counted.", ex);
            return 0;
        }
        finally
        {
            database.DisconnectFromMySqlDatabase();
        }
    }

    /// <summary>The question asked before an empty database is made for a church.</summary>
    public static string ConfirmationText(ChurchTenant tenant)
    {
        if (tenant == null)
        {
            return "No church is chosen.";
        }
        string server = string.IsNullOrWhiteSpace(tenant.DatabaseServer) ? "this PC's database server" : tenant.DatabaseServer.Trim();
        string name = string.IsNullOrWhiteSpace(tenant.DatabaseName) ? "(no database name)" : tenant.DatabaseName.Trim();
        return "Create the database " + name + " on " + server + " for " + tenant.ChurchName + "?\n\n"
            + "Tables that already exist are kept as they are; only missing tables are added.";
    }

    /// <summary>
    /// Makes the church's database on its server when it is missing, then every table in it.
    /// The church profile is marked once this has worked.
    /// </summary>
    public static EmptyDatabaseResult CreateEmptyDatabase(int tenantId)
    {
        ChurchTenant tenant = ChurchTenantService.Instance.FindTenant(tenantId);
        if (tenant == null)
        {
            return new EmptyDatabaseResult { Succeeded = false, Message = "The church profile was not found." };
        }

        string connection = ChurchTenantService.Instance.ConnectionStringFor(tenant);
        if (string.IsNullOrWhiteSpace(connection))
        {
            return new EmptyDatabaseResult { Succeeded = false, Message = tenant.ChurchName + " has no database server, name, user and password yet." };
        }

        var builder = new MySqlConnectionStringBuilder(connection);
        string databaseName = (builder.Database ?? string.Empty).Trim();
        if (!SchemaStatements.IsIdentifier(databaseName))
        {
            return new EmptyDatabaseResult { Succeeded = false, Message = "The database name '" + databaseName + "' is not a plain name of letters, digits and underscores." };
        }

        try
        {
            var serverOnly = new MySqlConnectionStringBuilder(connection) { Database = string.Empty };
            using MySqlConnection server = PrineZoDatabase.OpenDedicatedConnection(serverOnly.ConnectionString);
            if (server == null)
            {
                return new EmptyDatabaseResult { Succeeded = false, Message = "The database server for " + tenant.ChurchName + " could not be reached." };
            }
            // The name passed the identifier check above.
            using var create = new MySqlCommand("CREATE DATABASE IF NOT EXISTS `" + databaseName + "`", server);
            create.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The database for church profile " + tenantId.ToString(CultureInfo.InvariantCulture) + " could not be created.", ex);
            return new EmptyDatabaseResult { Succeeded = false, Message = "The database " + databaseName + " could not be created: " + ex.Message };
        }

        using (PrineZoDatabase.UseConnection(connection))
        {
            PrineZoDatabase.Instance.EnsureAllFeatureTables();
            Step("First administrator", SecurityInitializer.SeedAdminIfNeeded);
        }

        PrepareWorkspace(tenant);
        ChurchTenantService.Instance.MarkEmptyDatabaseCreated(tenantId);
        return new EmptyDatabaseResult { Succeeded = true, Message = "The database " + databaseName + " for " + tenant.ChurchName + " is ready." };
    }

    /// <summary>Makes the church's shared folders.</summary>
    public static void PrepareWorkspace(ChurchTenant tenant)
    {
        if (tenant == null)
        {
            return;
        }
        ChurchDefaultFolders.EnsureFor(tenant);
    }

    /// <summary>
    /// A plain note in the church's folder naming the profile it belongs to, so a person looking
    /// at the folder can tell which church and database it serves. No password is written.
    /// </summary>
    public static void WriteProfileNote(ChurchTenant tenant, bool active)
    {
        if (tenant == null)
        {
            return;
        }
        string path = Path.Combine(ChurchDefaultFolders.RootFor(tenant), ProfileNoteFileName);
        try
        {
            var text = new StringBuilder();
            text.AppendLine("LorleVel church profile " + tenant.Id.ToString(CultureInfo.InvariantCulture));
            text.AppendLine("Church: " + tenant.ChurchName);
            text.AppendLine("Short name: " + tenant.ShortName);
            text.AppendLine("Database: " + tenant.DatabaseName + (string.IsNullOrWhiteSpace(tenant.DatabaseServer) ? string.Empty : " on " + tenant.DatabaseServer));
            text.AppendLine("Empty database created: " + (tenant.EmptyDatabaseCreated ? "yes" : "no"));
            text.AppendLine("Active on " + Environment.MachineName + ": " + (active ? "yes" : "no"));
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, text.ToString());
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The church profile note " + path + " could not be written.", ex);
        }
    }

    private static void Step(string name, Action action)
    {
        try
        {
            StartupSteps.RunReported(StartupSchemaCaption.Key(name), name, action);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Startup schema step " + name + " did not finish.", ex);
        }
    }
}
