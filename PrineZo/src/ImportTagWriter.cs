/*
 * Writes the outcome of an import's tag choices to MySQL once the person row exists. EnsureTables
 * creates the generic tag tables and the military table, and ListNames reads existing tag names
 * for the pickers. Apply takes an ImportTagEffect and runs one guarded INSERT per membership,
 * position, branch or tag inside the caller's transaction. Run binds only the parameters a
 * statement's text mentions, so every INSERT shares it. Each INSERT checks for an existing row
 * itself, so applying the same effect twice adds nothing the second time.
 */
using MySqlConnector;

namespace PrineZo;

/// <summary>Writes tags after the person is saved. Built-in tags use the tables that already
/// drive those areas. A tag with no table behind it becomes a row in person_tags and a row in
/// person_tag_links.</summary>
public static class ImportTagWriter
{
    /// <summary>The statements the import runs.</summary>
    public static readonly string[] Statements =
    {
        CreatePersonTags,
        CreatePersonTagLinks,
        InsertMembership,
        InsertDeacon,
        InsertTrustee,
        InsertStaff,
        CreateMilitary,
        InsertMilitary,
        InsertPersonTag,
        InsertPersonTagLink
    };

    /// <summary>Creates the two tag tables and the military members table.</summary>
    public static void EnsureTables(string connectionString)
    {
        // A blank connection string makes this a no-op rather than an error.
        if (string.IsNullOrWhiteSpace(connectionString)) return;
        using MySqlConnection connection = TestRun.OpenConnection(connectionString);
        connection.Open();
        // person_tags is created first because person_tag_links declares a foreign key to it. Both
        // tables also reference people, which must already exist.
        using (MySqlCommand command = new(CreatePersonTags, connection))
            PrineZoDatabase.TryEnsureTable(command);
        using (MySqlCommand command = new(CreatePersonTagLinks, connection))
            PrineZoDatabase.TryEnsureTable(command);
        using MySqlCommand military = new(CreateMilitary, connection);
        PrineZoDatabase.TryEnsureTable(military);
    }

    /// <summary>Every tag's name, for the dropdown and the list screen. Empty when the tag
    /// tables do not exist yet.</summary>
    public static IReadOnlyList<string> ListNames()
    {
        string conn;
        // A failure reading the connection setting is logged and treated as having no tags.
        try { conn = PrineZoDatabase.ConnectionAuthorization; }
        catch (Exception error) { SimpleFileLogger.LogError("Import could not read person tags", error); return Array.Empty<string>(); }
        if (string.IsNullOrWhiteSpace(conn)) return Array.Empty<string>();

        // Error 1146 is MySQL's missing-table error, meaning the tag tables were never created, so
        // that case returns empty without logging. Any other failure is logged.
        try
        {
            using MySqlConnection connection = TestRun.OpenConnection(conn);
            connection.Open();
            using MySqlCommand list = new("SELECT name FROM person_tags ORDER BY name", connection);
            using MySqlDataReader reader = list.ExecuteReader();
            List<string> names = new();
            while (reader.Read())
            {
                // NULL and empty names are skipped, so the list holds only usable names, sorted by
                // the column's collation.
                string name = reader.IsDBNull(0) ? string.Empty : reader.GetString(0);
                if (name.Length > 0) names.Add(name);
            }
            return names;
        }
        catch (MySqlException error) when (error.Number == 1146) { return Array.Empty<string>(); }
        catch (Exception error) { SimpleFileLogger.LogError("Import could not read person tags", error); return Array.Empty<string>(); }
    }

    /// <summary>
    /// Returns the sum of the row counts each INSERT reports. When the connection or transaction is
    /// null, the person id is not positive, or the effect is null, nothing is written and 0 is
    /// returned. Commit and rollback stay with the caller.
    /// </summary>
    public static int Apply(MySqlConnection connection, MySqlTransaction transaction, int personId, int familyId, ImportTagEffect effect)
    {
        if (connection is null || transaction is null || personId <= 0 || effect is null) return 0;
        int written = 0;

        // Membership is a single row per person, however many tags were mapped to it.
        if (effect.Membership)
            written += Run(connection, transaction, InsertMembership, personId, familyId, null, null);

        // Each position is the import tag text itself, so a tag "Deacon" becomes a deacon
        // assignment with position "Deacon".
        foreach (string position in effect.DeaconPositions)
            written += Run(connection, transaction, InsertDeacon, personId, familyId, position, null);
        foreach (string position in effect.TrusteePositions)
            written += Run(connection, transaction, InsertTrustee, personId, familyId, position, null);
        foreach (string position in effect.StaffPositions)
            written += Run(connection, transaction, InsertStaff, personId, familyId, position, null);
        // The tag text is reduced to a branch name through CanonicalBranch before it is inserted.
        foreach (string tag in effect.MilitaryTags)
            written += Run(connection, transaction, InsertMilitary, personId, familyId, null, null, MilitaryMembersDatabase.CanonicalBranch(tag));

        foreach (string tag in effect.PersonTags)
        {
            // The tag row must exist before the link, because the link statement looks up tag_id
            // by name. A name with no row links nothing.
            written += Run(connection, transaction, InsertPersonTag, personId, familyId, null, tag);
            written += Run(connection, transaction, InsertPersonTagLink, personId, familyId, null, tag);
        }
        return written;
    }

    private static int Run(MySqlConnection connection, MySqlTransaction transaction, string sql,
        int personId, int familyId, string? position, string? name, string? branch = null)
    {
        using MySqlCommand command = new(sql, connection, transaction);
        if (sql.Contains("@personId", StringComparison.Ordinal)) command.Parameters.AddWithValue("@personId", personId);
        // A family id of zero or less is stored as NULL.
        if (sql.Contains("@familyId", StringComparison.Ordinal)) command.Parameters.AddWithValue("@familyId", familyId > 0 ? familyId : (object)DBNull.Value);
        if (sql.Contains("@position", StringComparison.Ordinal)) command.Parameters.AddWithValue("@position", position ?? string.Empty);
        if (sql.Contains("@name", StringComparison.Ordinal)) command.Parameters.AddWithValue("@name", name ?? string.Empty);
        // A missing branch falls back to whatever CanonicalBranch returns for null.
        if (sql.Contains("@branch", StringComparison.Ordinal)) command.Parameters.AddWithValue("@branch", branch ?? MilitaryMembersDatabase.CanonicalBranch(null));
        return command.ExecuteNonQuery();
    }

    public const string CreatePersonTags = @"
            CREATE TABLE IF NOT EXISTS person_tags (
                tag_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                name VARCHAR(100) NOT NULL,
                UNIQUE KEY uk_person_tag_name (name)
            )";

    /// <summary>
    /// Cascading deletes remove a person's links when either the person or the tag is deleted.
    /// </summary>
    public const string CreatePersonTagLinks = @"
            CREATE TABLE IF NOT EXISTS person_tag_links (
                person_id INT NOT NULL,
                tag_id INT NOT NULL,
                PRIMARY KEY (person_id, tag_id),
                FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE CASCADE,
                FOREIGN KEY (tag_id) REFERENCES person_tags(tag_id) ON DELETE CASCADE
            )";

    /// <summary>
    /// FROM DUAL with NOT EXISTS inserts only when the person has no membership row at all. New
    /// members are active and have no join date.
    /// </summary>
    public const string InsertMembership = @"
            INSERT INTO ChurchMembers (PersonId, FamilyId, DateBecameMember, IsActive)
            SELECT @personId, @familyId, NULL, 1 FROM DUAL
            WHERE NOT EXISTS (SELECT 1 FROM ChurchMembers WHERE PersonId = @personId)";

    /// <summary>
    /// Only an open assignment (end_date NULL) with the same position blocks the insert, so after a
    /// term ends the same position can be added again.
    /// </summary>
    public const string InsertDeacon = @"
            INSERT INTO deacon_assignments (person_id, position, start_date)
            SELECT @personId, @position, NULL FROM DUAL
            WHERE NOT EXISTS (
                SELECT 1 FROM deacon_assignments
                WHERE person_id = @personId AND position = @position AND end_date IS NULL
            )";

    public const string InsertTrustee = @"
            INSERT INTO trustee_assignments (person_id, position, start_date)
            SELECT @personId, @position, NULL FROM DUAL
            WHERE NOT EXISTS (
                SELECT 1 FROM trustee_assignments
                WHERE person_id = @personId AND position = @position AND end_date IS NULL
            )";

    /// <summary>
    /// Staff rows use date_terminated in place of end_date for the same open-assignment check.
    /// </summary>
    public const string InsertStaff = @"
            INSERT INTO staff_assignments (person_id, position, date_hired)
            SELECT @personId, @position, NULL FROM DUAL
            WHERE NOT EXISTS (
                SELECT 1 FROM staff_assignments
                WHERE person_id = @personId AND position = @position AND date_terminated IS NULL
            )";

    /// <summary>Military members live on their own table and are matched to a person by
    /// person_id.</summary>
    private const string CreateMilitary = @"
            CREATE TABLE IF NOT EXISTS military_members (
                id INT AUTO_INCREMENT PRIMARY KEY,
                person_id INT NULL,
                display_name VARCHAR(200) NOT NULL,
                relationship_note VARCHAR(255) NULL,
                branch VARCHAR(50) NOT NULL,
                rank VARCHAR(100) NULL,
                status VARCHAR(50) NOT NULL,
                start_date DATE NULL,
                end_date DATE NULL,
                show_on_slide TINYINT(1) NOT NULL DEFAULT 1,
                sort_order INT NOT NULL DEFAULT 0,
                notes TEXT NULL,
                created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                updated_at DATETIME NULL ON UPDATE CURRENT_TIMESTAMP,
                FOREIGN KEY (person_id) REFERENCES people(PersonId) ON DELETE SET NULL
            )";

    /// <summary>
    /// The display name is the non-blank preferred name, else the first name, followed by the last
    /// name; if that trims to empty it becomes "Military member". Because it selects from people,
    /// no row is written when the person id has no people row. An open entry for the same branch
    /// blocks a duplicate.
    /// </summary>
    public const string InsertMilitary = @"
            INSERT INTO military_members (person_id, display_name, branch, status, show_on_slide, sort_order)
            SELECT @personId,
                   COALESCE(NULLIF(TRIM(CONCAT(
                       IFNULL(NULLIF(TRIM(IFNULL(p.PreferredName, '')), ''), IFNULL(p.FirstName, '')),
                       ' ',
                       IFNULL(p.LastName, ''))), ''), 'Military member'),
                   @branch,
                   'Active',
                   1,
                   0
            FROM people p
            WHERE p.PersonId = @personId
              AND NOT EXISTS (
                  SELECT 1 FROM military_members
                  WHERE person_id = @personId AND branch = @branch AND end_date IS NULL
              )";

    /// <summary>
    /// The unique key on name turns a repeat into a no-op update, so an existing tag is reused
    /// rather than duplicated.
    /// </summary>
    public const string InsertPersonTag = @"
            INSERT INTO person_tags (name) VALUES (@name)
            ON DUPLICATE KEY UPDATE name = name";

    /// <summary>
    /// INSERT IGNORE skips a link already covered by the (person_id, tag_id) primary key.
    /// </summary>
    public const string InsertPersonTagLink = @"
            INSERT IGNORE INTO person_tag_links (person_id, tag_id)
            SELECT @personId, tag_id FROM person_tags WHERE name = @name";
}
