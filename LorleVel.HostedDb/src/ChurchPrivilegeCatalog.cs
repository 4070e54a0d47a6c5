using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace LorleVel.HostedDb;

/// <summary>The privileges the plugin is designed to run under.</summary>
public static class ChurchPrivilegeCatalog
{
    /// <summary>
    /// Allows letter words joined by single spaces, listed with ", " between them, such as "SELECT,
    /// INSERT, UPDATE". The list is pasted into GRANT text unquoted, so nothing else may pass.
    /// </summary>
    private static readonly Regex PrivilegePattern =
        new(@"^[A-Za-z]+(?: [A-Za-z]+)*(?:, [A-Za-z]+(?: [A-Za-z]+)*)*$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Runs once on first use. A missing or malformed catalog throws here, and every later use of
    /// the type then fails with TypeInitializationException.
    /// </summary>
    static ChurchPrivilegeCatalog()
    {
        using var stream = typeof(ChurchPrivilegeCatalog).Assembly
            .GetManifestResourceStream("LorleVel.HostedDb.website-grants.json")
            ?? throw new System.InvalidOperationException("website-grants.json is not in the server build.");
        var parsed = JsonSerializer.Deserialize<CatalogFile>(stream, JsonOptions);
        // An empty table list is rejected so the website account can never be given schema grants
        // alone by mistake.
        if (parsed?.App == null || parsed.Website == null || parsed.Website.Tables == null ||
            parsed.Website.Tables.Count == 0)
        {
            throw new System.InvalidOperationException("website-grants.json is not a privilege list.");
        }

        AppDatabasePrivileges = RequirePrivileges(parsed.App.Database, "app");
        WebsiteSchemaPrivileges = RequirePrivileges(parsed.Website.Database, "website");
        var grants = new List<TableGrant>();
        foreach (var row in parsed.Website.Tables)
        {
            // Table names are placed inside backticks without escaping, so each name must pass the
            // SQL name check before it is accepted.
            if (!MysqlPrivilegeScript.IsSafeName(row.Table))
            {
                throw new System.InvalidOperationException("A website grant names a table that cannot be placed in SQL.");
            }
            grants.Add(new TableGrant(row.Table, RequirePrivileges(row.Privileges, row.Table)));
        }
        WebsiteTables = grants;
    }

    /// <summary>The privileges a church's database login is expected to hold.</summary>
    public static string AppDatabasePrivileges { get; }

    /// <summary>The privileges the website login is expected to hold on the website schema.</summary>
    public static string WebsiteSchemaPrivileges { get; }

    /// <summary>The grants for each website table, in the order the catalog lists them.</summary>
    public static IReadOnlyList<TableGrant> WebsiteTables { get; }

    /// <summary>True when the privilege list names the privilege.</summary>
    public static bool Includes(string privileges, string name)
    {
        // Splits on commas and trims each entry, so "SELECT, INSERT" includes "insert". A null
        // list includes nothing.
        foreach (var part in (privileges ?? string.Empty).Split(','))
        {
            if (string.Equals(part.Trim(), name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The statements that give the website account what the website tables require, restricted to
    /// the tables that exist.
    /// </summary>
    public static IReadOnlyList<string> WebsiteGrantStatements(
        string database, string quotedAccount, IEnumerable<string> existingTables)
    {
        // A null table list means no table grants, but the schema grant is still issued. Table
        // names match regardless of case.
        var existing = new HashSet<string>(existingTables ?? new string[0], StringComparer.OrdinalIgnoreCase);
        // Backticks are doubled so the database name stays inside its quoted identifier. The
        // account text is used as given and must arrive already quoted.
        var quotedDatabase = (database ?? string.Empty).Replace("`", "``");
        var statements = new List<string>();
        foreach (var grant in WebsiteTables)
        {
            if (existing.Contains(grant.Table))
            {
                statements.Add("GRANT " + grant.Privileges + " ON `" + quotedDatabase + "`.`" + grant.Table + "` TO " + quotedAccount);
            }
        }
        // The schema-wide grant always comes last, after the table grants in catalog order.
        // On the database level '_' is a wildcard, so it is escaped to name this database only.
        statements.Add("GRANT " + WebsiteSchemaPrivileges + " ON `" + quotedDatabase.Replace("_", "\\_") + "`.* TO " + quotedAccount);
        return statements;
    }

    /// <summary>An example grant script for every table in the catalog.</summary>
    public static string PluginExampleSql()
    {
        var tables = new List<string>();
        foreach (var grant in WebsiteTables)
        {
            tables.Add(grant.Table);
        }
        var statements = WebsiteGrantStatements(
            "example_church_app", "'lorlevel_web'@'203.0.113.10'", tables);
        var lines = new List<string>();
        foreach (var statement in statements)
        {
            lines.Add(statement + ";");
        }
        lines.Add("FLUSH PRIVILEGES;");
        return string.Join("\n", lines);
    }

    /// <summary>
    /// Surrounding spaces are trimmed before the check. An empty or null list fails the pattern and
    /// throws, with the label naming the section or table.
    /// </summary>
    private static string RequirePrivileges(string privileges, string label)
    {
        var value = (privileges ?? string.Empty).Trim();
        if (!PrivilegePattern.IsMatch(value))
        {
            throw new System.InvalidOperationException("The privilege list for " + label + " is not safe to place in SQL.");
        }
        return value;
    }

    public sealed record TableGrant(string Table, string Privileges);

    private sealed class CatalogFile
    {
        public PrivilegeSection App { get; set; }
        public WebsiteSection Website { get; set; }
    }

    private sealed class PrivilegeSection
    {
        public string Database { get; set; } = string.Empty;
    }

    private sealed class WebsiteSection
    {
        public string Database { get; set; } = string.Empty;
        public List<TableRow> Tables { get; set; }
    }

    private sealed class TableRow
    {
        public string Table { get; set; } = string.Empty;
        public string Privileges { get; set; } = string.Empty;
    }
}
