/*
 * Gives a test its own empty MariaDB database and removes it afterwards. FreshDatabase drops and
 * recreates the named database, then returns a connection string that points at it. DropDatabase
 * takes that same string back and drops the database it names.
 */
namespace PrineZo.Tests;

// A database of its own on this machine's MariaDB (through the program's local login), made empty
// for a test and dropped after.
internal static class LocalScratchDatabase
{
    internal static string FreshDatabase(string name)
    {
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)!;
        // The root login is used only when a root password is stored; otherwise the program's own
        // login must be allowed to drop and create databases.
        string root = string.IsNullOrEmpty(local.RootPassword) ? local.ToConnectionString() : local.ToRootConnectionString();
        // Database is cleared so the connection opens at server level, since the named database
        // may not exist yet.
        using (var server = new MySqlConnector.MySqlConnection(new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = string.Empty }.ConnectionString))
        {
            server.Open();
            new MySqlConnector.MySqlCommand("DROP DATABASE IF EXISTS `" + name + "`", server).ExecuteNonQuery();
            new MySqlConnector.MySqlCommand("CREATE DATABASE `" + name + "` CHARACTER SET utf8mb4", server).ExecuteNonQuery();
        }
        return new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = name }.ConnectionString;
    }

    internal static void DropDatabase(string connection)
    {
        var builder = new MySqlConnector.MySqlConnectionStringBuilder(connection);
        string name = builder.Database;
        // The name is read before clearing it, and the connection must not sit inside the database
        // it is about to drop.
        builder.Database = string.Empty;
        using var server = new MySqlConnector.MySqlConnection(builder.ConnectionString);
        server.Open();
        new MySqlConnector.MySqlCommand("DROP DATABASE IF EXISTS `" + name + "`", server).ExecuteNonQuery();
    }
}
