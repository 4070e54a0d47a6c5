/*
 * Decides whether a connection's member data is protected and converts that data in place. Hosted
 * connections always qualify, and other databases qualify only when opted in on this PC.
 * EncryptStoredRows first refuses unless the encryption hook is installed and the key is present
 * with a matching recovery export. It then raises the session's SuppressRewrite and
 * SuppressDecrypt flags, applies the encrypted schema, and recomputes the column plan from
 * information_schema. Each planned column is encrypted row by row by primary key, or by distinct
 * value when the table has none. Finally it stamps a marker table and restores the flags.
 */
using System.Data;
using MySqlConnector;
using LorleVel.HostedDb;

namespace PrineZo;

// Field encryption for member data. Encrypted schema is applied to the
// database and stored values are converted to ciphertext in place.
public static class MemberFieldProtection
{
    // Every hosted connection is protected. Any other database is protected
    // only when it has been opted in on this PC.
    public static bool ShouldProtect(MySqlConnection connection)
    {
        // A null connection counts as unprotected, so callers need no separate null check.
        if (connection == null) return false;
        // Hosting is judged from the server certificate by MemberFieldKeyStore, and any opt-in
        // list is ignored in that case.
        if (MemberFieldKeyStore.IsHostedConnection(connection.ConnectionString)) return true;
        // A null Database becomes empty, which OptedIn treats as not opted in.
        return MemberFieldKeyStore.OptedIn(connection.Database ?? string.Empty);
    }

    // After a table has been copied into a protected database, re-applies the
    // schema statements that concern that table.
    public static void WidenCopiedTable(MySqlConnection destination, string table)
    {
        if (destination == null || string.IsNullOrWhiteSpace(table)) return;
        if (!ShouldProtect(destination)) return;
        // The earlier value is saved and restored in finally, so a caller that had already raised
        // the flag keeps it raised.
        bool previous = MemberFieldSession.SuppressRewrite.Value;
        MemberFieldSession.SuppressRewrite.Value = true;
        try
        {
            // Passing the table name limits the run to schema statements that mention that table
            // in backticks.
            ApplySchema(destination, table);
            // The cached schema for this database is dropped because ApplySchema may have changed
            // column definitions.
            MemberFieldSchemaCache.Forget(destination.Database);
        }
        finally { MemberFieldSession.SuppressRewrite.Value = previous; }
    }

    // One-time conversion for a protected database. Replaces stored values with
    // ciphertext, then records when the conversion ran. Returns how many rows
    // were converted; zero means the database was already whole.
    public static int EncryptStoredRows(MySqlConnection connection)
    {
        // Failures here throw rather than return zero, so a zero result always means nothing
        // needed converting.
        if (!MemberFieldHarmony.Installed)
            throw new MemberFieldException("Member field encryption is not active on this PC.");

        string database = connection.Database ?? string.Empty;
        MemberFieldKeys keys = MemberFieldKeyStore.TryRead(database);
        if (keys == null)
            throw new MemberFieldException("The member data key is not on this PC.");
        // The recovery export must match the key's SHA-256 fingerprint, the same rule
        // MemberFieldKeyStore.CanWrite uses, so data is never converted under a key with no
        // backup.
        if (!MemberFieldKeyStore.RecoveryExported(database, keys))
            throw new MemberFieldException(
                "Save the recovery key before member data is written.");

        bool previousRewrite = MemberFieldSession.SuppressRewrite.Value;
        bool previousDecrypt = MemberFieldSession.SuppressDecrypt.Value;
        MemberFieldSession.SuppressRewrite.Value = true;
        // Both flags stay raised until finally, which restores them even when a column update
        // throws partway through.
        MemberFieldSession.SuppressDecrypt.Value = true;
        try
        {
            // A null table filter applies every schema statement before any value is converted.
            ApplySchema(connection, null);
            MemberFieldSchemaCache.Forget(connection.Database);

            // The plan is rebuilt from a fresh column load because ApplySchema may have changed
            // the data types the plan was based on.
            IReadOnlyList<MemberFieldColumnChange> changes =
                MemberFieldMigrationPlan.Changes(LoadColumns(connection));
            int converted = 0;
            // The total is the sum of affected-row counts, so one distinct-value update that
            // touches several rows adds all of them.
            foreach (MemberFieldColumnChange change in changes)
                converted += EncryptColumn(connection, keys, change);

            using (var ready = new MySqlCommand(
                       "CREATE TABLE IF NOT EXISTS `lorlevel_field_crypto` " +
                       "(id INT NOT NULL PRIMARY KEY, migrated_at DATETIME NULL)", connection))
                ready.ExecuteNonQuery();
            // Only the row with id 1 is ever written, so repeated runs refresh its timestamp
            // instead of adding rows; the stamp is recorded even when zero rows were converted.
            using (var stamp = new MySqlCommand(
                       "INSERT INTO `lorlevel_field_crypto` (id, migrated_at) " +
                       "VALUES (1, UTC_TIMESTAMP()) ON DUPLICATE KEY UPDATE " +
                       "migrated_at = UTC_TIMESTAMP()", connection))
                stamp.ExecuteNonQuery();
            return converted;
        }
        finally
        {
            MemberFieldSession.SuppressRewrite.Value = previousRewrite;
            MemberFieldSession.SuppressDecrypt.Value = previousDecrypt;
            // The cache is dropped again here so that a failure midway does not leave a schema
            // cached from before the run.
            MemberFieldSchemaCache.Forget(connection.Database);
        }
    }

    private static void ApplySchema(MySqlConnection connection, string onlyTable)
    {
        IReadOnlyList<MemberFieldColumnChange> changes =
            MemberFieldMigrationPlan.Changes(LoadColumns(connection));
        IReadOnlyList<string> statements =
            MemberFieldMigrationPlan.SchemaStatements(changes);
        foreach (string statement in statements)
        {
            // The filter is a case-insensitive substring test. For example, table people keeps any
            // statement containing `people`, and its backticks are stripped the same way Quote
            // strips them.
            if (!string.IsNullOrEmpty(onlyTable) &&
                !statement.Contains("`" + onlyTable.Replace("`", string.Empty,
                    StringComparison.Ordinal) + "`", StringComparison.OrdinalIgnoreCase))
                continue;
            using var command = new MySqlCommand(statement, connection);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// DATABASE() limits the lookup to the connection's current schema.
    /// </summary>
    private static List<MemberColumnInfo> LoadColumns(MySqlConnection connection)
    {
        var columns = new List<MemberColumnInfo>();
        using var select = new MySqlCommand(
            "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE " +
            "FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()",
            connection);
        using var reader = select.ExecuteReader();
        while (reader.Read())
            columns.Add(new MemberColumnInfo
            {
                Table = reader.GetString(0),
                Name = reader.GetString(1),
                DataType = reader.GetString(2)
            });
        return columns;
    }

    // Encrypts the plaintext values of one column, row by row through the
    // primary key when the table has one.
    private static int EncryptColumn(
        MySqlConnection connection, MemberFieldKeys keys,
        MemberFieldColumnChange change)
    {
        string table = Quote(change.Table);
        string column = Quote(change.Column);
        // The primary key is looked up by the unquoted table name, because it is bound as a
        // parameter.
        List<string> keyColumns = PrimaryKey(connection, change.Table);
        if (change.KeepBlob)
            return EncryptBlob(connection, keys, change, keyColumns);

        // Tables without a primary key get one update per distinct stored value.
        int updated = 0;
        // Without a primary key, rows cannot be addressed one by one, so each stored plaintext
        // value is rewritten everywhere it occurs.
        if (keyColumns.Count == 0)
        {
            var distinctValues = new List<string>();
            using (var select = new MySqlCommand(
                       "SELECT " + column + " FROM " + table, connection))
            using (MySqlDataReader reader = select.ExecuteReader())
                while (reader.Read())
                {
                    if (reader.IsDBNull(0)) continue;
                    string plain = reader.GetString(0);
                    // Values already in an envelope are skipped, so a rerun does not encrypt
                    // ciphertext a second time.
                    if (!MemberFieldCipher.IsEnvelope(plain))
                        distinctValues.Add(plain);
                }

            // Distinct uses ordinal comparison, so Ann and ann each get their own update.
            foreach (string value in distinctValues.Distinct(StringComparer.Ordinal))
            {
                // The binary comparison of utf8mb4 conversions stops a collation-equal value from
                // being overwritten. For example, under a case-insensitive collation, ann would
                // otherwise receive Ann's ciphertext and blind index.
                using var update = new MySqlCommand(
                    "UPDATE " + table + " SET " + column + " = @cipher" +
                    BlindSet(change) + " WHERE " + column + " = @old AND BINARY CONVERT(" +
                    column + " USING utf8mb4) = BINARY CONVERT(@old USING utf8mb4)", connection);
                update.Parameters.AddWithValue("@cipher",
                    MemberFieldCipher.Encrypt(value, keys));
                update.Parameters.AddWithValue("@old", value);
                AddBlind(update, change, value, keys);
                updated += update.ExecuteNonQuery();
            }
            return updated;
        }

        // Key columns plus the value; each row is then updated by its key values.
        string columnList =
            string.Join(", ", keyColumns.Select(Quote)) + ", " + column;
        // Rows are buffered into a list first because the reader must be closed before another
        // command runs on the same connection.
        var rows = new List<(object[] Keys, string Plain)>();
        using (var select = new MySqlCommand(
                   "SELECT " + columnList + " FROM " + table, connection))
        using (MySqlDataReader reader = select.ExecuteReader())
            while (reader.Read())
            {
                // The value is the last selected column, at index keyColumns.Count, after the key
                // columns at 0 to Count-1; SQL nulls stay null.
                if (reader.IsDBNull(keyColumns.Count)) continue;
                string plain = change.KeepBlob
                    ? string.Empty
                    : reader.GetString(keyColumns.Count);
                if (!change.KeepBlob && MemberFieldCipher.IsEnvelope(plain)) continue;
                // Key values are kept as raw objects so they bind back with the types the server
                // returned.
                var keyArr = new object[keyColumns.Count];
                for (int i = 0; i < keyColumns.Count; i++)
                    keyArr[i] = reader.GetValue(i);
                rows.Add((keyArr, plain));
            }

        // The WHERE clause names each key column in order. For example, keys church_id and
        // person_id give `church_id` = @k0 AND `person_id` = @k1.
        foreach ((object[] keyValues, string plain) in rows)
        {
            var sql = new System.Text.StringBuilder();
            sql.Append("UPDATE ");
            sql.Append(table);
            sql.Append(" SET ");
            sql.Append(column);
            sql.Append(" = @cipher");
            sql.Append(BlindSet(change));
            sql.Append(" WHERE ");
            for (int i = 0; i < keyColumns.Count; i++)
            {
                if (i > 0) sql.Append(" AND ");
                sql.Append(Quote(keyColumns[i]));
                sql.Append(" = @k");
                sql.Append(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            using var update = new MySqlCommand(sql.ToString(), connection);
            update.Parameters.AddWithValue("@cipher",
                MemberFieldCipher.Encrypt(plain, keys));
            AddBlind(update, change, plain, keys);
            // A null key value is bound as DBNull.Value so the parameter is still sent.
            for (int i = 0; i < keyValues.Length; i++)
                update.Parameters.AddWithValue("@k" + i.ToString(
                    System.Globalization.CultureInfo.InvariantCulture),
                    keyValues[i] ?? DBNull.Value);
            updated += update.ExecuteNonQuery();
        }
        return updated;
    }

    // Blob columns get no blind index.
    private static string BlindSet(MemberFieldColumnChange change) =>
        change.KeepBlob
            ? string.Empty
            : ", " + Quote(
                LorleVel.HostedDb.MemberColumnPolicy.BlindColumn(change.Column)) +
            " = @blind";

    private static void AddBlind(
        MySqlCommand command, MemberFieldColumnChange change, string plain,
        MemberFieldKeys keys)
    {
        if (change.KeepBlob) return;
        command.Parameters.AddWithValue("@blind", MemberFieldCipher.BlindIndex(keys,
            change.Column, MemberFieldCipher.Canonical(change.Column, plain)));
    }

    // Encrypts a binary column by the table primary key. Bytes already in an
    // envelope are left alone.
    private static int EncryptBlob(
        MySqlConnection connection, MemberFieldKeys keys,
        MemberFieldColumnChange change, List<string> keyColumns)
    {
        // A blob column in a table with no primary key is left unconverted and counts as zero
        // rows.
        if (keyColumns.Count == 0) return 0;
        string table = Quote(change.Table);
        string column = Quote(change.Column);
        string select =
            string.Join(", ", keyColumns.Select(Quote)) + ", " + column;
        var rows = new List<(object[] Keys, byte[] Plain)>();
        using (var command = new MySqlCommand(
                   "SELECT " + select + " FROM " + table, connection))
        using (MySqlDataReader reader = command.ExecuteReader())
            while (reader.Read())
            {
                if (reader.IsDBNull(keyColumns.Count)) continue;
                // The value is cast directly to byte[], so this path expects a binary column.
                byte[] plain = (byte[])reader.GetValue(keyColumns.Count);
                // Bytes already in a binary envelope are skipped, so a rerun leaves them
                // untouched.
                if (MemberFieldCipher.IsBinaryEnvelope(plain)) continue;
                var keyArr = new object[keyColumns.Count];
                for (int i = 0; i < keyColumns.Count; i++) keyArr[i] = reader.GetValue(i);
                rows.Add((keyArr, plain));
            }

        int updated = 0;
        foreach ((object[] keyValues, byte[] plain) in rows)
        {
            var sql = new System.Text.StringBuilder();
            sql.Append("UPDATE ");
            sql.Append(table);
            sql.Append(" SET ");
            sql.Append(column);
            sql.Append(" = @cipher WHERE ");
            for (int i = 0; i < keyColumns.Count; i++)
            {
                if (i > 0) sql.Append(" AND ");
                sql.Append(Quote(keyColumns[i]));
                sql.Append(" = @k");
                sql.Append(i.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            using var update = new MySqlCommand(sql.ToString(), connection);
            update.Parameters.AddWithValue("@cipher",
                MemberFieldCipher.EncryptBytes(plain, keys));
            // Key parameters are bound in the same order as the @k names built above.
            for (int i = 0; i < keyValues.Length; i++)
                update.Parameters.AddWithValue("@k" + i.ToString(
                    System.Globalization.CultureInfo.InvariantCulture),
                    keyValues[i] ?? DBNull.Value);
            updated += update.ExecuteNonQuery();
        }
        return updated;
    }

    // Table primary key in column order for stable keyed updates.
    private static List<string> PrimaryKey(MySqlConnection connection, string table)
    {
        // Filtering on constraint PRIMARY and ordering by ORDINAL_POSITION keeps each key column's
        // place aligned with the @k index used in the updates.
        var keys = new List<string>();
        using var select = new MySqlCommand(
            "SELECT COLUMN_NAME FROM information_schema.KEY_COLUMN_USAGE " +
            "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table " +
            "AND CONSTRAINT_NAME = 'PRIMARY' ORDER BY ORDINAL_POSITION", connection);
        select.Parameters.AddWithValue("@table", table);
        using MySqlDataReader reader = select.ExecuteReader();
        while (reader.Read()) keys.Add(reader.GetString(0));
        return keys;
    }

    /// <summary>
    /// Backticks are removed rather than escaped before wrapping, and a null name becomes two empty
    /// backticks.
    /// </summary>
    private static string Quote(string name) =>
        "`" + (name ?? string.Empty).Replace("`", string.Empty, StringComparison.Ordinal) + "`";
}
