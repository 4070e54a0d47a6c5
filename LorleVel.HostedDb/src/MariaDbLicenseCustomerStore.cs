/*
 * Keeps license customer records in a MariaDB table where each personal field is encrypted with
 * the master key. Keyed hashes of the order number, email and support number are the only
 * searchable columns. Before any query or write, Ensure creates the database and both tables once
 * per instance. Open then supplies a fresh connection for one parameterized command, and
 * everything is disposed afterwards. Writes pass through Stored.Protect and Bind, and reads
 * through Read, so the hashing and encryption rules sit in one place for each direction. Driver
 * failures come out of Wrap as InvalidOperationException; a duplicate key in TryInsert or
 * TryNoteAlert becomes a false return instead.
 */
using System.Linq;
using MySqlConnector;
using LorleVel.Licensing;

namespace LorleVel.HostedDb;

/// <summary>The license customer register in MariaDB, with its fields stored encrypted.</summary>
public sealed class MariaDbLicenseCustomerStore : ILicenseCustomerStore
{
    private readonly string _host;
    private readonly int _port;
    private readonly string _user;
    private readonly string _password;
    private readonly string _database;
    private readonly byte[] _masterKey;
    /// <summary>
    /// Derived once from the master key in the constructor. Stored lookups and later searches both
    /// hash with it, so they match only while both use the same value.
    /// </summary>
    private readonly byte[] _lookupKey;
    /// <summary>
    /// Set only after the database and both tables exist. Ensure reads it without the lock as a
    /// fast path and checks it again under _gate.
    /// </summary>
    private bool _ready;
    private readonly object _gate = new();

    public MariaDbLicenseCustomerStore(string host, int port, string user, string password, string database, byte[] masterKey)
    {
        _host = string.IsNullOrWhiteSpace(host) ? "127.0.0.1" : host.Trim();
        _port = port <= 0 ? 3306 : port;
        _user = user ?? string.Empty;
        _password = password ?? string.Empty;
        _database = string.IsNullOrWhiteSpace(database) ? "lorlevel_license" : database.Trim();
        // Ensure places the name inside backticks in CREATE DATABASE, where it cannot be a
        // parameter, so only letters, digits and underscores are accepted.
        if (!System.Text.RegularExpressions.Regex.IsMatch(_database, "^[A-Za-z0-9_]+$"))
        {
            throw new InvalidOperationException("The license database name is not valid.");
        }

        _masterKey = masterKey;
        _lookupKey = LicenseFieldCipher.LookupKey(masterKey);
    }

    /// <summary>The connection string for the license register.</summary>
    public static string BuildConnectionString(string host, int port, string user, string password, string database)
    {
        // Static, so it can be called without an instance. Open builds a new string from the
        // stored fields on each call.
        var socketBackend = string.IsNullOrWhiteSpace(host) ? "127.0.0.1" : host.Trim();

        // Where the certificate name is checked, connect by the register's own host name with
        // full verification; otherwise TLS is still required.
        var overNetwork = HostedEndpointTls.ChecksCertificateName(socketBackend);
        // ConnectionTimeout is in seconds. An unreachable server therefore fails after about eight
        // seconds, and Open turns that failure into InvalidOperationException.
        var builder = new MySqlConnectionStringBuilder
        {
            Server = overNetwork ? "hosted.lorlevel.example" : socketBackend,
            Port = (uint)(port <= 0 ? 3306 : port),
            UserID = user ?? string.Empty,
            Password = password ?? string.Empty,
            SslMode = overNetwork ? MySqlSslMode.VerifyFull : MySqlSslMode.Required,
            ConnectionTimeout = 8
        };
        // The database is left out when blank, so Ensure can connect before the database exists
        // and create it.
        if (!string.IsNullOrWhiteSpace(database))
        {
            builder.Database = database;
        }

        return builder.ConnectionString;
    }

    public LicenseCustomerRecord? FindByOrder(string orderNumber)
    {
        // Uses the same key and input as OrderLookup in Stored.Protect, so an equal order number
        // gives an equal hash. An empty hash returns null before any table work.
        var lookup = LicenseFieldCipher.Index(_lookupKey, orderNumber);
        if (lookup.Length == 0)
        {
            return null;
        }

        Ensure();
        // order_lookup carries a unique key, so at most one row can match.
        return QueryOne("SELECT * FROM license_customers WHERE order_lookup = @lookup LIMIT 1", lookup);
    }

    public LicenseCustomerRecord? FindLatestByEmail(string email)
    {
        // Trimmed and lower-cased exactly as Stored.Protect does for EmailLookup, so an address
        // typed with other capitals or surrounding spaces still finds the record.
        var lookup = LicenseFieldCipher.Index(_lookupKey, (email ?? string.Empty).Trim().ToLowerInvariant());
        return lookup.Length == 0 ? null : Latest("email_lookup", lookup);
    }

    public LicenseCustomerRecord? FindLatestBySupportNumber(string supportNumber)
    {
        // A null from Normalize means no usable number, so nothing is searched. The same Normalize
        // feeds SupportLookup when a record is stored.
        var normalized = SupportNumbers.Normalize(supportNumber);
        if (normalized is null)
        {
            return null;
        }

        var lookup = LicenseFieldCipher.Index(_lookupKey, normalized);
        return lookup.Length == 0 ? null : Latest("support_lookup", lookup);
    }

    public bool TryInsert(LicenseCustomerRecord record)
    {
        Ensure();
        // Hashes and ciphertexts are built before the connection opens.
        var stored = Stored.Protect(record, _masterKey, _lookupKey);
        try
        {
            // Open already throws InvalidOperationException, which the MySqlException filters
            // below let pass unchanged.
            using var connection = Open(database: true);
            using var command = new MySqlCommand(
                """
                INSERT INTO license_customers (
                    order_lookup, email_lookup, support_lookup,
                    church_cipher, contact_cipher, email_cipher, purchase_date_cipher, order_number_cipher,
                    license_id_cipher, support_through_cipher, support_number_cipher, license_file_cipher, language_cipher,
                    emailed, created_utc)
                VALUES (
                    @order, @email, @support,
                    @church, @contact, @emailCipher, @purchased, @orderCipher,
                    @licenseId, @through, @number, @file, @language,
                    @emailed, @created)
                """, connection);
            Bind(command, stored);
            command.ExecuteNonQuery();
            return true;
        }
        catch (MySqlException ex) when (ex.ErrorCode == MySqlErrorCode.DuplicateKeyEntry)
        {
            // The only unique key besides id is uq_license_order, so false means a record with
            // this order number is already stored.
            return false;
        }
        catch (MySqlException ex)
        {
            throw Wrap(ex);
        }
    }

    public void Update(LicenseCustomerRecord record)
    {
        Ensure();
        // The row is found by the hash of record.OrderNumber, so Update can change every field
        // except the order number and created_utc, which keep their stored values.
        var stored = Stored.Protect(record, _masterKey, _lookupKey);
        try
        {
            using var connection = Open(database: true);
            using var command = new MySqlCommand(
                """
                UPDATE license_customers SET
                    email_lookup = @email,
                    support_lookup = @support,
                    church_cipher = @church,
                    contact_cipher = @contact,
                    email_cipher = @emailCipher,
                    purchase_date_cipher = @purchased,
                    order_number_cipher = @orderCipher,
                    license_id_cipher = @licenseId,
                    support_through_cipher = @through,
                    support_number_cipher = @number,
                    license_file_cipher = @file,
                    language_cipher = @language,
                    emailed = @emailed
                WHERE order_lookup = @order
                """, connection);
            Bind(command, stored);
            // Zero affected rows is reported as an unknown order. That exception is not a
            // MySqlException, so the catch below does not wrap it.
            if (command.ExecuteNonQuery() == 0)
            {
                throw new InvalidOperationException("That license order is not in the register.");
            }
        }
        catch (MySqlException ex)
        {
            throw Wrap(ex);
        }
    }

    public IReadOnlyList<LicenseCustomerRecord> List()
    {
        Ensure();
        try
        {
            using var connection = Open(database: true);
            using var command = new MySqlCommand("SELECT * FROM license_customers", connection);
            using var reader = command.ExecuteReader();
            var rows = new List<LicenseCustomerRecord>();
            while (reader.Read())
            {
                rows.Add(Read(reader));
            }

            // Sorting happens in memory because the sort fields are ciphertext in the table. Rows
            // are ordered by PurchaseDate with ordinal comparison, and equal dates are ordered by
            // the creation stamp.
            return rows
                .OrderBy(row => row.PurchaseDate, StringComparer.Ordinal)
                .ThenBy(row => row.CreatedUtc, StringComparer.Ordinal)
                .ToList();
        }
        catch (MySqlException ex)
        {
            throw Wrap(ex);
        }
    }

    public bool TryNoteAlert(string orderNumber, string step)
    {
        Ensure();
        // When the order number is blank, the step text itself is hashed, so such alerts are keyed
        // by step alone.
        var hashed = LicenseFieldCipher.Index(_lookupKey, string.IsNullOrWhiteSpace(orderNumber) ? step : orderNumber);
        var label = (step ?? string.Empty).Trim();
        // Matches the VARCHAR(80) step column; a 100-character label keeps its first 80
        // characters.
        if (label.Length > 80)
        {
            label = label[..80];
        }

        try
        {
            using var connection = Open(database: true);
            using var command = new MySqlCommand(
                "INSERT INTO license_alerts (order_lookup, step, created_utc) VALUES (@order, @step, @created)", connection);
            command.Parameters.AddWithValue("@order", hashed);
            command.Parameters.AddWithValue("@step", label);
            command.Parameters.AddWithValue("@created", DateTime.UtcNow.ToString("o"));
            // The primary key (order_lookup, step) lets each pair be noted once. A repeat raises
            // DuplicateKeyEntry and returns false below.
            command.ExecuteNonQuery();
            return true;
        }
        catch (MySqlException ex) when (ex.ErrorCode == MySqlErrorCode.DuplicateKeyEntry)
        {
            return false;
        }
        catch (MySqlException ex)
        {
            throw Wrap(ex);
        }
    }

    /// <summary>An already-hashed lookup matched to a fixed column.</summary>
    private LicenseCustomerRecord? Latest(string column, string lookup)
    {
        // The column name is interpolated into the SQL text, so only the two known lookup columns
        // get through.
        if (column is not ("email_lookup" or "support_lookup"))
        {
            throw new InvalidOperationException("That license lookup is not valid.");
        }

        Ensure();
        try
        {
            using var connection = Open(database: true);
            using var command = new MySqlCommand($"SELECT * FROM license_customers WHERE {column} = @lookup", connection);
            command.Parameters.AddWithValue("@lookup", lookup);
            using var reader = command.ExecuteReader();
            LicenseCustomerRecord? latest = null;
            // Scans every matching row and keeps the greatest PurchaseDate by ordinal comparison,
            // with ties broken by CreatedUtc. The test is strictly greater, so the first of fully
            // equal rows stays. Example: dates A, C, C with stamps 1, 1, 2 return the third row.
            while (reader.Read())
            {
                var row = Read(reader);
                if (latest is null
                    || string.Compare(row.PurchaseDate, latest.PurchaseDate, StringComparison.Ordinal) > 0
                    || (string.Equals(row.PurchaseDate, latest.PurchaseDate, StringComparison.Ordinal)
                        && string.Compare(row.CreatedUtc, latest.CreatedUtc, StringComparison.Ordinal) > 0))
                {
                    latest = row;
                }
            }

            return latest;
        }
        catch (MySqlException ex)
        {
            throw Wrap(ex);
        }
    }

    private LicenseCustomerRecord? QueryOne(string sql, string lookup)
    {
        try
        {
            using var connection = Open(database: true);
            using var command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@lookup", lookup);
            using var reader = command.ExecuteReader();
            // Only the first row is read; FindByOrder, the one caller, limits its SQL to one row.
            return reader.Read() ? Read(reader) : null;
        }
        catch (MySqlException ex)
        {
            throw Wrap(ex);
        }
    }

    private void Ensure()
    {
        // Once set, callers skip the lock entirely.
        if (_ready)
        {
            return;
        }

        lock (_gate)
        {
            // Another thread may have finished the setup while this one waited for the lock, so
            // the flag is tested again.
            if (_ready)
            {
                return;
            }

            try
            {
                // Connects without a database because it may not exist yet. This connection is
                // closed before the database-bound one opens.
                using (var admin = Open(database: false))
                using (var create = new MySqlCommand($"CREATE DATABASE IF NOT EXISTS `{_database}` CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci", admin))
                {
                    create.ExecuteNonQuery();
                }

                using var connection = Open(database: true);
                Execute(connection, """
                    CREATE TABLE IF NOT EXISTS license_customers (
                        id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                        order_lookup CHAR(64) NOT NULL,
                        email_lookup CHAR(64) NOT NULL,
                        support_lookup CHAR(64) NOT NULL,
                        church_cipher TEXT NOT NULL,
                        contact_cipher TEXT NOT NULL,
                        email_cipher TEXT NOT NULL,
                        purchase_date_cipher TEXT NOT NULL,
                        order_number_cipher TEXT NOT NULL,
                        license_id_cipher TEXT NOT NULL,
                        support_through_cipher TEXT NOT NULL,
                        support_number_cipher TEXT NOT NULL,
                        license_file_cipher LONGTEXT NOT NULL,
                        language_cipher TEXT NOT NULL,
                        emailed TINYINT NOT NULL,
                        created_utc CHAR(40) NOT NULL,
                        UNIQUE KEY uq_license_order (order_lookup),
                        KEY ix_license_email (email_lookup),
                        KEY ix_license_support (support_lookup)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci
                    """);
                Execute(connection, """
                    CREATE TABLE IF NOT EXISTS license_alerts (
                        order_lookup CHAR(64) NOT NULL,
                        step VARCHAR(80) NOT NULL,
                        created_utc CHAR(40) NOT NULL,
                        PRIMARY KEY (order_lookup, step)
                    ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci
                    """);
                // Set last, so a failure at any step leaves the flag false and the next call
                // retries the whole sequence. IF NOT EXISTS makes that retry harmless.
                _ready = true;
            }
            catch (MySqlException ex)
            {
                throw Wrap(ex);
            }
        }
    }

    private MySqlConnection Open(bool database)
    {
        // The caller owns the returned connection and disposes it through its using declaration.
        var connection = new MySqlConnection(BuildConnectionString(_host, _port, _user, _password, database ? _database : null));
        try
        {
            connection.Open();
            return connection;
        }
        catch (Exception ex) when (ex is MySqlException or TimeoutException)
        {
            // A connection that failed to open is disposed here, because the caller never receives
            // it.
            connection.Dispose();
            throw Wrap(ex);
        }
    }

    private LicenseCustomerRecord Read(MySqlDataReader reader)
    {
        // Each cipher column is opened with the master key. created_utc is kept in the clear as
        // Stored.Protect wrote it, and any nonzero emailed value reads as true.
        return new LicenseCustomerRecord
        {
            Church = LicenseFieldCipher.Open(Cell(reader, "church_cipher"), _masterKey),
            ContactName = LicenseFieldCipher.Open(Cell(reader, "contact_cipher"), _masterKey),
            Email = LicenseFieldCipher.Open(Cell(reader, "email_cipher"), _masterKey),
            PurchaseDate = LicenseFieldCipher.Open(Cell(reader, "purchase_date_cipher"), _masterKey),
            OrderNumber = LicenseFieldCipher.Open(Cell(reader, "order_number_cipher"), _masterKey),
            LicenseId = LicenseFieldCipher.Open(Cell(reader, "license_id_cipher"), _masterKey),
            SupportThrough = LicenseFieldCipher.Open(Cell(reader, "support_through_cipher"), _masterKey),
            SupportNumber = LicenseFieldCipher.Open(Cell(reader, "support_number_cipher"), _masterKey),
            LicenseFile = LicenseFieldCipher.Open(Cell(reader, "license_file_cipher"), _masterKey),
            Language = LicenseFieldCipher.Open(Cell(reader, "language_cipher"), _masterKey),
            Emailed = reader.GetInt32(reader.GetOrdinal("emailed")) != 0,
            CreatedUtc = Cell(reader, "created_utc")
        };
    }

    /// <summary>
    /// Looks the column up by name, so the shape of SELECT * does not matter.
    /// </summary>
    private static string Cell(MySqlDataReader reader, string name) => reader.GetString(reader.GetOrdinal(name));

    private static void Execute(MySqlConnection connection, string sql)
    {
        using var command = new MySqlCommand(sql, connection);
        command.ExecuteNonQuery();
    }

    private static void Bind(MySqlCommand command, Stored stored)
    {
        // These names serve both the INSERT and the UPDATE statements, which share this binder.
        command.Parameters.AddWithValue("@order", stored.OrderLookup);
        command.Parameters.AddWithValue("@email", stored.EmailLookup);
        command.Parameters.AddWithValue("@support", stored.SupportLookup);
        command.Parameters.AddWithValue("@church", stored.Church);
        command.Parameters.AddWithValue("@contact", stored.Contact);
        command.Parameters.AddWithValue("@emailCipher", stored.Email);
        command.Parameters.AddWithValue("@purchased", stored.PurchaseDate);
        command.Parameters.AddWithValue("@orderCipher", stored.OrderNumber);
        command.Parameters.AddWithValue("@licenseId", stored.LicenseId);
        command.Parameters.AddWithValue("@through", stored.SupportThrough);
        command.Parameters.AddWithValue("@number", stored.SupportNumber);
        command.Parameters.AddWithValue("@file", stored.LicenseFile);
        command.Parameters.AddWithValue("@language", stored.Language);
        // Stored as 1 or 0 for the TINYINT column; Read maps any nonzero value back to true.
        command.Parameters.AddWithValue("@emailed", stored.Emailed ? 1 : 0);
        command.Parameters.AddWithValue("@created", stored.CreatedUtc);
    }

    private InvalidOperationException Wrap(Exception ex)
    {
        var message = ex.Message ?? string.Empty;
        // String.Replace throws ArgumentException on an empty search value, so an empty password
        // skips redaction.
        if (_password.Length > 0)
        {
            message = message.Replace(_password, "[redacted]", StringComparison.Ordinal);
        }

        // Every wrapped driver or timeout error arrives with this same lead sentence, followed by
        // the redacted original message.
        return new InvalidOperationException($"The license register could not be opened. {message}");
    }

    /// <summary>One entry with its fields already sealed.</summary>
    private sealed class Stored
    {
        /// <summary>
        /// Builds every column value for one row, used by both TryInsert and Update.
        /// </summary>
        public static Stored Protect(LicenseCustomerRecord record, byte[] masterKey, byte[] lookupKey)
        {
            // The normalized number, with null turned into empty, feeds both the lookup hash and
            // the ciphertext. This keeps it consistent with FindLatestBySupportNumber.
            var supportNumber = SupportNumbers.Normalize(record.SupportNumber) ?? string.Empty;
            // A blank language is stored as "en". A blank CreatedUtc takes the current UTC time in
            // round-trip "o" format, whose fixed layout keeps the ordinal sorts in List and Latest
            // chronological.
            return new Stored
            {
                OrderLookup = LicenseFieldCipher.Index(lookupKey, record.OrderNumber),
                EmailLookup = LicenseFieldCipher.Index(lookupKey, (record.Email ?? string.Empty).Trim().ToLowerInvariant()),
                SupportLookup = LicenseFieldCipher.Index(lookupKey, supportNumber),
                Church = LicenseFieldCipher.Protect(record.Church, masterKey),
                Contact = LicenseFieldCipher.Protect(record.ContactName, masterKey),
                Email = LicenseFieldCipher.Protect(record.Email, masterKey),
                PurchaseDate = LicenseFieldCipher.Protect(record.PurchaseDate, masterKey),
                OrderNumber = LicenseFieldCipher.Protect(record.OrderNumber, masterKey),
                LicenseId = LicenseFieldCipher.Protect(record.LicenseId, masterKey),
                SupportThrough = LicenseFieldCipher.Protect(record.SupportThrough, masterKey),
                SupportNumber = LicenseFieldCipher.Protect(supportNumber, masterKey),
                LicenseFile = LicenseFieldCipher.Protect(record.LicenseFile, masterKey),
                Language = LicenseFieldCipher.Protect(string.IsNullOrWhiteSpace(record.Language) ? "en" : record.Language, masterKey),
                Emailed = record.Emailed,
                CreatedUtc = string.IsNullOrWhiteSpace(record.CreatedUtc) ? DateTime.UtcNow.ToString("o") : record.CreatedUtc
            };
        }

        /// <summary>
        /// The three lookup properties hold keyed hashes. The rest, apart from Emailed and
        /// CreatedUtc, hold LicenseFieldCipher.Protect output, matching the *_lookup and *_cipher
        /// columns one to one.
        /// </summary>
        public string OrderLookup { get; init; } = string.Empty;
        public string EmailLookup { get; init; } = string.Empty;
        public string SupportLookup { get; init; } = string.Empty;
        public string Church { get; init; } = string.Empty;
        public string Contact { get; init; } = string.Empty;
        public string Email { get; init; } = string.Empty;
        public string PurchaseDate { get; init; } = string.Empty;
        public string OrderNumber { get; init; } = string.Empty;
        public string LicenseId { get; init; } = string.Empty;
        public string SupportThrough { get; init; } = string.Empty;
        public string SupportNumber { get; init; } = string.Empty;
        public string LicenseFile { get; init; } = string.Empty;
        public string Language { get; init; } = string.Empty;
        public bool Emailed { get; init; }
        public string CreatedUtc { get; init; } = string.Empty;
    }
}
