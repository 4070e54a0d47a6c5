/*
 * Keeps the hosted services' state on MariaDB and imitates the outside hosts they call. MariaRows
 * stores each record as serialized JSON under a string key; the church and restore stores rebuild
 * their lookups by reading the whole table and filtering in memory. MariaChurchAdmin sends
 * database, account and grant statements one by one over the server connection. MariaCloudDatabase
 * creates and seeds the church tables when constructed. It then queues forms and prayer requests,
 * lists queued notifications, and moves a notification's dispatch state only if the stored payload
 * is unchanged. The remaining classes log to the console, write each outgoing request to a file in
 * an outbox folder, and return fixed mailbox messages and subscription answers.
 */
using System.Net;
using System.Text.Json;
using LorleVel.HostedDb;
using MySqlConnector;

namespace HostedServices;

// What the hosted services read and write through interfaces that LorleVel.HostedDb leaves to its host, kept
// here on MariaDB: the churches and restore jobs (one JSON row each), the server work on a
// church's database and its users, and the church database's form queue and notification groups
// (the tables the program itself reads).

/// <summary>Records as JSON rows of one table.</summary>
internal sealed class MariaRows<T>
{
    /// <summary>
    /// Connection string for the row table. Put passes it to Program.Exec, and All opens a new
    /// MySqlConnection with it on every call.
    /// </summary>
    private readonly string _connection;
    private readonly string _table;

    public MariaRows(string connection, string table)
    {
        _connection = connection;
        _table = table;
        // Constructing the wrapper creates the table if it is missing. Each row pairs a string key
        // with the record's JSON text.
        Program.Exec(connection, "CREATE TABLE IF NOT EXISTS `" + table + "` (id VARCHAR(191) PRIMARY KEY, body LONGTEXT NOT NULL)");
    }

    /// <summary>
    /// REPLACE INTO deletes any row with the same id before inserting, so Put works as an upsert.
    /// Saving the same id twice leaves one row holding the later JSON.
    /// </summary>
    public void Put(string id, T value) => Program.Exec(_connection, "REPLACE INTO `" + _table + "` (id, body) VALUES (@id, @body)", ("@id", id), ("@body", JsonSerializer.Serialize(value)));

    public List<T> All()
    {
        var rows = new List<T>();
        using var connection = new MySqlConnection(_connection);
        connection.Open();
        // Reads every row in id order. The ids are strings, so they compare as text: "a/10" sorts
        // before "a/9". Every lookup in the two stores below goes through this full read.
        using var reader = new MySqlCommand("SELECT body FROM `" + _table + "` ORDER BY id", connection).ExecuteReader();
        while (reader.Read())
        {
            rows.Add(JsonSerializer.Deserialize<T>(reader.GetString(0)));
        }
        return rows;
    }
}

internal sealed class MariaChurchStore : IChurchStore
{
    private readonly MariaRows<ChurchRecord> _rows;

    public MariaChurchStore(string connection) => _rows = new MariaRows<ChurchRecord>(connection, "churches");

    public void Save(ChurchRecord church) => _rows.Put(church.Id, church);
    /// <summary>
    /// Scans the full list and returns the first church in id order with an equal Id, or null if
    /// none matches.
    /// </summary>
    public ChurchRecord FindById(string id) => List().FirstOrDefault(c => c.Id == id);
    /// <summary>
    /// The length test means a church with an empty stored hash is never matched, so searching with
    /// an empty hash finds nothing.
    /// </summary>
    public ChurchRecord FindByApiKeyHash(string hash) => List().FirstOrDefault(c => c.ApiKeyHash.Length > 0 && c.ApiKeyHash == hash);
    /// <summary>
    /// Always answers null, so a sign-up token never finds a church in this store.
    /// </summary>
    public ChurchRecord FindBySignupTokenHash(string hash) => null;
    /// <summary>
    /// Compares the stored customer id with == and returns the first match in id order, or null.
    /// </summary>
    public ChurchRecord FindByStripeCustomer(string customerId) => List().FirstOrDefault(c => c.StripeCustomerId == customerId);
    public ChurchRecord FindByStripeSubscription(string subscriptionId) => List().FirstOrDefault(c => c.StripeSubscriptionId == subscriptionId);
    /// <summary>
    /// Nothing is cached, so a church saved a moment earlier shows up in the very next lookup.
    /// </summary>
    public IReadOnlyList<ChurchRecord> List() => _rows.All();
}

internal sealed class MariaRestoreStore : IRestoreStore
{
    private readonly MariaRows<RestoreJob> _rows;

    public MariaRestoreStore(string connection) => _rows = new MariaRows<RestoreJob>(connection, "restore_jobs");

    /// <summary>
    /// The key joins the church id and the job id with '/', so church "c1", job "r7" is stored as
    /// "c1/r7". The same job id under two churches gives two separate rows.
    /// </summary>
    public void Save(RestoreJob job) => _rows.Put(job.ChurchId + "/" + job.Id, job);
    public RestoreJob Find(string churchId, string restoreId) => _rows.All().FirstOrDefault(j => j.ChurchId == churchId && j.Id == restoreId);
    /// <summary>
    /// The filter runs in memory after every restore job has been read and deserialized.
    /// </summary>
    public IReadOnlyList<RestoreJob> ListRetaining() => _rows.All().Where(j => j.State == RestoreState.RetainingOld).ToList();
}

/// <summary>Server work on a hosted church's database and its two accounts.</summary>
internal sealed class MariaChurchAdmin : IChurchDatabaseAdmin
{
    /// <summary>
    /// Connection string for an account that can create databases and users and grant rights; every
    /// statement in this class runs through it.
    /// </summary>
    private readonly string _server;

    public MariaChurchAdmin(string server) => _server = server;

    /// <summary>
    /// Quotes the user name as a string literal and doubles any single quote; host '%' means any
    /// host. For example, o'neil becomes 'o''neil'@'%'.
    /// </summary>
    private static string Account(string user) => "'" + user.Replace("'", "''") + "'@'%'";
    /// <summary>
    /// Quotes the name as an identifier and doubles any backtick inside it.
    /// </summary>
    private static string Name(string database) => "`" + database.Replace("`", "``") + "`";
    // Database-level grants read '_' as a wildcard, so it is escaped to name this database only.
    private static string Grantable(string database) => Name(database.Replace("_", "\\_"));

    /// <summary>
    /// Runs the statements in order and synchronously, then returns a task that has already
    /// completed. If a statement throws, the later ones are skipped, and the exception leaves Run
    /// directly rather than through the task.
    /// </summary>
    private Task Run(params string[] statements)
    {
        foreach (var sql in statements)
        {
            Program.Exec(_server, sql);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Order matters: the database must exist before the accounts get grants on it, and the website
    /// grants read that database's current tables. CREATE USER IF NOT EXISTS leaves an existing
    /// account and its old password as they are, so provisioning twice does not change the
    /// password.
    /// </summary>
    public async Task ProvisionAsync(string database, string user, string password, string websiteUser, string websitePassword, CancellationToken cancellationToken)
    {
        await Run("CREATE DATABASE IF NOT EXISTS " + Name(database) + " CHARACTER SET utf8mb4");
        await GrantUserAsync(database, user, password, cancellationToken);
        // The password goes in as a parameter; only the account name is built into the statement
        // text.
        Program.Exec(_server, "CREATE USER IF NOT EXISTS " + Account(websiteUser) + " IDENTIFIED BY @password", ("@password", websitePassword));
        await ApplyWebsiteGrantsAsync(database, websiteUser, cancellationToken);
    }

    public Task ApplyWebsiteGrantsAsync(string database, string websiteUser, CancellationToken cancellationToken)
    {
        // Table names are collected from information_schema when the call runs, so the list holds
        // only the tables that exist at that moment.
        var tables = new List<string>();
        using (var connection = new MySqlConnection(_server))
        {
            connection.Open();
            // The schema name is compared as a bound value, so '_' is an ordinary character here.
            // The GRANT statements, by contrast, need it escaped.
            using var command = new MySqlCommand("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = @db", connection);
            command.Parameters.AddWithValue("@db", database);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                tables.Add(reader.GetString(0));
            }
        }
        // ChurchPrivilegeCatalog builds the website account's statements from the database, the
        // quoted account and the table list, and Run then executes them in order.
        return Run(ChurchPrivilegeCatalog.WebsiteGrantStatements(database, Account(websiteUser), tables).ToArray());
    }

    /// <summary>
    /// Each account first loses all its privileges, on every database, and then gets SELECT on this
    /// database only. The revoke must come before the grant; in the reverse order the account would
    /// keep nothing.
    /// </summary>
    public Task SetReadOnlyAsync(string database, string user, string websiteUser, CancellationToken cancellationToken)
        => Run("REVOKE ALL PRIVILEGES, GRANT OPTION FROM " + Account(user), "GRANT SELECT ON " + Grantable(database) + ".* TO " + Account(user),
               "REVOKE ALL PRIVILEGES, GRANT OPTION FROM " + Account(websiteUser), "GRANT SELECT ON " + Grantable(database) + ".* TO " + Account(websiteUser));

    public async Task RestoreWriteAsync(string database, string user, string websiteUser, CancellationToken cancellationToken)
    {
        // Adds the app privileges back onto the app account, which still holds SELECT from
        // SetReadOnlyAsync. The website account's grants are then rebuilt from the current table
        // list.
        await Run("GRANT " + ChurchPrivilegeCatalog.AppDatabasePrivileges + " ON " + Grantable(database) + ".* TO " + Account(user));
        await ApplyWebsiteGrantsAsync(database, websiteUser, cancellationToken);
    }

    /// <summary>
    /// IF EXISTS makes dropping a missing database a no-op, so repeated calls do not fail.
    /// </summary>
    public Task DropDatabaseAsync(string database, CancellationToken cancellationToken) => Run("DROP DATABASE IF EXISTS " + Name(database));

    /// <summary>
    /// The app account is dropped before the website account. If the first statement throws, the
    /// second never runs.
    /// </summary>
    public Task DropUsersAsync(string user, string websiteUser, CancellationToken cancellationToken)
        => Run("DROP USER IF EXISTS " + Account(user), "DROP USER IF EXISTS " + Account(websiteUser));

    public Task GrantUserAsync(string database, string user, string password, CancellationToken cancellationToken)
    {
        // The account is created only if it does not already exist, and the grant is then applied
        // either way.
        Program.Exec(_server, "CREATE USER IF NOT EXISTS " + Account(user) + " IDENTIFIED BY @password", ("@password", password));
        return Run("GRANT " + ChurchPrivilegeCatalog.AppDatabasePrivileges + " ON " + Grantable(database) + ".* TO " + Account(user));
    }

    // Backups and restores are not part of this example.
    public Task<string> RestoreIntoNewDatabaseAsync(string churchId, string user, string websiteUser, Stream sql, DateTime utcNow, CancellationToken cancellationToken)
        => throw new NotSupportedException("The example does not restore backups.");
    /// <summary>
    /// Like the two methods on either side, this throws as soon as it is called, before any task is
    /// returned.
    /// </summary>
    public Task VerifyAsync(string database, CancellationToken cancellationToken) => throw new NotSupportedException("The example does not restore backups.");
    public Task<byte[]> ExportAsync(string database, CancellationToken cancellationToken) => throw new NotSupportedException("The example does not export databases.");
}

/// <summary>The church database's form queue, prayer requests and notification groups.</summary>
internal sealed class MariaCloudDatabase : ICloudChurchDatabase
{
    /// <summary>
    /// Connection string for one church's database; every method opens its own connection with it.
    /// </summary>
    private readonly string _connection;

    /// <summary>
    /// Statements run in order, and IF NOT EXISTS and INSERT IGNORE make the constructor
    /// repeatable. A second construction keeps existing rows and skips seed rows whose keys are
    /// already taken. The seed registers person 1 for both email and SMS in group 1, and person 2
    /// for email only.
    /// </summary>
    public MariaCloudDatabase(string connection)
    {
        _connection = connection;
        // The program's own tables, with the columns these services use, and two people in a
        // notification group.
        foreach (var sql in new[]
        {
            "CREATE TABLE IF NOT EXISTS people (PersonId INT AUTO_INCREMENT PRIMARY KEY, FirstName VARCHAR(100), LastName VARCHAR(100), Email VARCHAR(255), CellPhone VARCHAR(40))",
            "CREATE TABLE IF NOT EXISTS notification_groups (NotificationId INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, GroupName VARCHAR(100) NOT NULL, UNIQUE KEY uk_groupname (GroupName))",
            "CREATE TABLE IF NOT EXISTS NotificationEmailRegistrations (NotificationId INT UNSIGNED NOT NULL, PersonId INT NOT NULL, PRIMARY KEY (NotificationId, PersonId))",
            "CREATE TABLE IF NOT EXISTS NotificationSmsRegistrations (NotificationId INT UNSIGNED NOT NULL, PersonId INT NOT NULL, PRIMARY KEY (NotificationId, PersonId))",
            "CREATE TABLE IF NOT EXISTS website_form_queue (id INT AUTO_INCREMENT PRIMARY KEY, form_kind VARCHAR(40) NOT NULL, status VARCHAR(20) NOT NULL DEFAULT 'Pending', message_identity VARCHAR(255) NULL, subject VARCHAR(255) NULL, title VARCHAR(255) NULL, body TEXT NULL, submitter_name VARCHAR(255) NULL, prayer_request_id INT NULL, payload TEXT NULL, submitted_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, UNIQUE KEY uq_website_form_identity (message_identity))",
            "CREATE TABLE IF NOT EXISTS prayer_requests (id INT AUTO_INCREMENT PRIMARY KEY, submitter_firstname VARCHAR(255) NULL, submitter_lastname VARCHAR(255) NULL, email VARCHAR(255) NULL, phone VARCHAR(50) NULL, summarized_prayer_request VARCHAR(255) NOT NULL, prayer_request TEXT NOT NULL, include_in_powerpoint BOOLEAN DEFAULT FALSE, staff_only BOOLEAN DEFAULT FALSE, date_submitted DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP)",
            "CREATE TABLE IF NOT EXISTS cloud_watcher (id INT PRIMARY KEY, claimed_at DATETIME NOT NULL)",
            "INSERT IGNORE INTO people (PersonId, FirstName, LastName, Email, CellPhone) VALUES (1, 'Ann', 'Lee', 'ann@grace.example', '+15550101'), (2, 'Ben', 'Okafor', 'ben@grace.example', '')",
            "INSERT IGNORE INTO notification_groups (NotificationId, GroupName) VALUES (1, 'Prayer Chain')",
            "INSERT IGNORE INTO NotificationEmailRegistrations VALUES (1, 1), (1, 2)",
            "INSERT IGNORE INTO NotificationSmsRegistrations VALUES (1, 1)",
        })
        {
            Program.Exec(connection, sql);
        }
    }

    public Task ClaimWatcherAsync(DateTime utcNow, CancellationToken cancellationToken)
    {
        // There is only one row, id 1. Each claim inserts it or overwrites claimed_at with utcNow,
        // so the row holds the time of the latest claim.
        Program.Exec(_connection, "INSERT INTO cloud_watcher (id, claimed_at) VALUES (1, @now) ON DUPLICATE KEY UPDATE claimed_at = @now", ("@now", utcNow));
        return Task.CompletedTask;
    }

    /// <summary>
    /// The identity is trimmed the same way QueueFormAsync stores it, so " &lt;x@y&gt; " and
    /// "&lt;x@y&gt;" count as the same message. A row of any kind or status counts.
    /// </summary>
    public Task<bool> AlreadyQueuedAsync(string identity, CancellationToken cancellationToken)
        => Task.FromResult(Query("SELECT id FROM website_form_queue WHERE message_identity = @identity", ("@identity", identity.Trim())).Count > 0);

    public Task QueueFormAsync(string kind, string identity, string subject, string title, string body, string submitter, string payloadJson, int prayerId, CancellationToken cancellationToken)
    {
        // Status and submitted_at come from the column defaults ('Pending' and the current time).
        // Because message_identity is unique, a second insert with the same trimmed identity fails
        // on the duplicate key.
        Program.Exec(_connection, "INSERT INTO website_form_queue (form_kind, message_identity, subject, title, body, submitter_name, prayer_request_id, payload) VALUES (@kind, @identity, @subject, @title, @body, @name, @prayer, @payload)",
            ("@kind", kind), ("@identity", identity.Trim()), ("@subject", subject), ("@title", title), ("@body", body), ("@name", submitter),
            ("@prayer", prayerId == 0 ? DBNull.Value : prayerId), ("@payload", payloadJson));
        return Task.CompletedTask;
    }

    public Task<int> QueuePrayerAsync(string firstName, string lastName, string email, string phone, string summary, string full, bool slides, bool staffOnly, CancellationToken cancellationToken)
    {
        using var connection = new MySqlConnection(_connection);
        connection.Open();
        using var command = new MySqlCommand("INSERT INTO prayer_requests (submitter_firstname, submitter_lastname, email, phone, summarized_prayer_request, prayer_request, include_in_powerpoint, staff_only) VALUES (@first, @last, @email, @phone, @summary, @full, @slides, @staff)", connection);
        foreach (var (name, value) in new (string, object)[] { ("@first", firstName), ("@last", lastName), ("@email", email), ("@phone", phone), ("@summary", summary), ("@full", full), ("@slides", slides), ("@staff", staffOnly) })
        {
            command.Parameters.AddWithValue(name, value);
        }
        command.ExecuteNonQuery();
        // LastInsertedId belongs to this command's connection, so it is the id of the new
        // prayer_requests row. It is cast from long to int, and the caller can pass it to
        // QueueFormAsync as prayerId.
        return Task.FromResult((int)command.LastInsertedId);
    }

    /// <summary>
    /// Lists every Notification row in id order, whatever its status or dispatch state. A NULL
    /// payload becomes empty text, because Convert.ToString gives "" for DBNull.
    /// </summary>
    public Task<IReadOnlyList<CloudPendingSend>> PendingSendsAsync(CancellationToken cancellationToken)
        => Task.FromResult<IReadOnlyList<CloudPendingSend>>(Query("SELECT id, payload FROM website_form_queue WHERE form_kind = 'Notification' ORDER BY id")
            .Select(row => new CloudPendingSend { Id = Convert.ToInt32(row[0]), PayloadJson = Convert.ToString(row[1]) }).ToList());

    /// <summary>
    /// Works as a compare-and-swap. The payload is read, its CloudDispatch must equal fromState
    /// (compared ordinally), and the rewrite succeeds only if the stored text still matches what
    /// was read. For example, two workers both read Pending and move it to Sending: the first
    /// UPDATE changes one row and returns true, and the second finds the text already changed,
    /// changes no row and returns false.
    /// </summary>
    public Task<bool> TryMarkDispatchAsync(int id, string fromState, string toState, CancellationToken cancellationToken)
    {
        // The payload is rewritten only while it still holds what was read.
        var rows = Query("SELECT payload FROM website_form_queue WHERE id = @id", ("@id", id));
        // A missing id reads as empty text. If the state check still passes, the UPDATE below
        // finds no row with that id, and the method returns false.
        var before = rows.Count == 0 ? string.Empty : Convert.ToString(rows[0][0]);
        var payload = CloudNoticePayload.FromJson(before);
        if (!string.Equals(payload.CloudDispatch, fromState, StringComparison.Ordinal))
        {
            return Task.FromResult(false);
        }
        payload.CloudDispatch = toState;
        using var connection = new MySqlConnection(_connection);
        connection.Open();
        using var command = new MySqlCommand("UPDATE website_form_queue SET payload = @after WHERE id = @id AND payload = @before", connection);
        command.Parameters.AddWithValue("@after", payload.ToJson());
        command.Parameters.AddWithValue("@id", id);
        command.Parameters.AddWithValue("@before", before);
        return Task.FromResult(command.ExecuteNonQuery() == 1);
    }

    public Task<CloudAudience> AudienceAsync(IReadOnlyList<string> groups, CancellationToken cancellationToken)
    {
        var audience = new CloudAudience();
        // "All" in any letter case, like an empty list, drops the group filter, so every
        // registration in every group counts.
        var all = groups.Any(g => string.Equals(g, "All", StringComparison.OrdinalIgnoreCase));
        // Each group name becomes its own parameter: ["Prayer Chain", "Youth"] gives IN (@g0,
        // @g1). The values are always bound, so no group name is built into the SQL text.
        var names = groups.Select((g, i) => ("@g" + i, (object)g)).ToArray();
        var filter = all || names.Length == 0 ? "" : " WHERE g.GroupName IN (" + string.Join(", ", names.Select(n => n.Item1)) + ")";
        // DISTINCT lists an address once even if the person is in several matching groups. NULL or
        // empty addresses are not skipped and come through as empty strings. With the seed data,
        // "Prayer Chain" gives two emails and one phone number.
        foreach (var row in Query("SELECT DISTINCT p.Email FROM people p JOIN NotificationEmailRegistrations r ON r.PersonId = p.PersonId JOIN notification_groups g ON g.NotificationId = r.NotificationId" + filter, names))
        {
            audience.Emails.Add(Convert.ToString(row[0]));
        }
        foreach (var row in Query("SELECT DISTINCT p.CellPhone FROM people p JOIN NotificationSmsRegistrations r ON r.PersonId = p.PersonId JOIN notification_groups g ON g.NotificationId = r.NotificationId" + filter, names))
        {
            audience.Sms.Add(Convert.ToString(row[0]));
        }
        return Task.FromResult(audience);
    }

    /// <summary>What the program's approval queue does on approval: the notification is marked
    /// for the cloud to send.</summary>
    public void ApproveNotifications()
    {
        // Only Pending notifications are selected, and each is set to Approved, so a second call
        // leaves already approved rows alone. Each row gets its own UPDATE, with the dispatch
        // state inside its payload set to Pending.
        foreach (var row in Query("SELECT id, payload FROM website_form_queue WHERE form_kind = 'Notification' AND status = 'Pending'"))
        {
            var payload = CloudNoticePayload.FromJson(Convert.ToString(row[1]));
            payload.CloudDispatch = CloudNoticePayload.Pending;
            Program.Exec(_connection, "UPDATE website_form_queue SET status = 'Approved', payload = @payload WHERE id = @id", ("@payload", payload.ToJson()), ("@id", row[0]));
        }
    }

    /// <summary>
    /// Opens a connection, binds each name and value pair, and copies every row into an object
    /// array before the connection is disposed. NULL columns arrive as DBNull.Value.
    /// </summary>
    private List<object[]> Query(string sql, params (string Name, object Value)[] parameters)
    {
        var rows = new List<object[]>();
        using var connection = new MySqlConnection(_connection);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }
}

// ---- Stand-ins for the outside hosts --------------------------------------------------------

internal sealed class ConsoleLog : ILicenseLog
{
    public void Info(string message) => Console.WriteLine("  log: " + message);
    public void Expected(string message) => Console.WriteLine("  log (expected): " + message);
    /// <summary>
    /// A null exception adds only a trailing space after the message.
    /// </summary>
    public void Unexpected(string message, Exception exception = null) => Console.WriteLine("  log (unexpected): " + message + " " + exception?.Message);
}

/// <summary>Brevo's mail API: each request is written to the outbox and accepted.</summary>
internal sealed class MailStandIn : HttpMessageHandler
{
    private readonly string _outbox;

    public MailStandIn(string outbox) => _outbox = outbox;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Reads the whole request body, then writes the request URI and the body to the outbox.
        var body = await request.Content.ReadAsStringAsync();
        Outbox.Write(_outbox, "brevo", request.RequestUri + "\n" + body);
        // Every request gets 201 Created with the same fixed JSON body, whatever it contained.
        return new HttpResponseMessage(HttpStatusCode.Created) { Content = new StringContent("{\"messageId\":\"<stand-in@example>\"}") };
    }
}

/// <summary>Brevo and Twilio for the notification bridge: each request goes to the outbox.</summary>
internal sealed class TransportStandIn : ICloudTransport
{
    private readonly string _outbox;

    public TransportStandIn(string outbox) => _outbox = outbox;

    /// <summary>
    /// Each send writes one file and reports success; Outbox.Write either returns true or throws.
    /// </summary>
    public Task<bool> SendEmailAsync(CloudEmailRequest request, CancellationToken cancellationToken) => Task.FromResult(Outbox.Write(_outbox, "email", request.Json));
    public Task<bool> SendSmsAsync(CloudTwilioRequest request, CancellationToken cancellationToken) => Task.FromResult(Outbox.Write(_outbox, "sms", request.Url + "\n" + request.Form));
    public Task<bool> SendVoiceAsync(CloudTwilioRequest request, CancellationToken cancellationToken) => Task.FromResult(Outbox.Write(_outbox, "voice", request.Url + "\n" + request.Form));
}

internal static class Outbox
{
    /// <summary>
    /// One counter shared by every outbox folder in the process. It is raised with
    /// Interlocked.Increment, so concurrent writes never get the same number.
    /// </summary>
    private static int _count;

    public static bool Write(string folder, string kind, string text)
    {
        // Names look like yyyyMMdd-HHmmss-003-sms.txt. The counter keeps names within the same
        // second distinct and in write order; it is padded to three digits and simply grows longer
        // after 999. The folder must already exist, and File.WriteAllText would overwrite a file
        // with the same name.
        File.WriteAllText(Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + "-" + Interlocked.Increment(ref _count).ToString("000") + "-" + kind + ".txt"), text);
        return true;
    }
}

/// <summary>The church's forms mailbox: a notification request, one with a wrong PIN, and a
/// prayer request from the website.</summary>
internal sealed class MailboxStandIn : ICloudMailbox
{
    /// <summary>
    /// Set once when the class is first used. Every read in one process therefore returns the same
    /// message ids, and the next process gets new ones.
    /// </summary>
    private static readonly DateTimeOffset Arrived = DateTimeOffset.UtcNow;

    /// <summary>
    /// Each call returns the same three messages: two notifications that differ in PIN and text,
    /// and one prayer request.
    /// </summary>
    public Task<IReadOnlyList<CloudMailboxMessage>> ReadAsync(CloudProviderSecrets secrets, CancellationToken cancellationToken)
        => Task.FromResult<IReadOnlyList<CloudMailboxMessage>>(new[]
        {
            Notice("<n1-" + Arrived.Ticks + "@forms>", "4321", "Church is closed Sunday because of the snow."),
            Notice("<n2-" + Arrived.Ticks + "@forms>", "1111", "This one has the wrong PIN and is never sent."),
            new CloudMailboxMessage { MessageId = "<p1-" + Arrived.Ticks + "@forms>", Date = Arrived, From = "carol@example.org", Subject = "[LorleVel Prayer Request] Carol", TextBody = "Please pray for my mother.\nShe is in hospital." },
        });

    /// <summary>
    /// The body is laid out as label lines, each followed by its value: requestor, PIN, groups and
    /// message text. The subject is the notification subject followed by the requestor's name.
    /// </summary>
    private static CloudMailboxMessage Notice(string id, string pin, string text) => new CloudMailboxMessage
    {
        MessageId = id, Date = Arrived, From = "robin@grace.example", Subject = CloudNotificationMail.NotificationSubject + " Robin",
        TextBody = "Requestor:\nRobin\nPin:\n" + pin + "\nGroups to send notifications to:\nPrayer Chain\nMessage Text:\n" + text,
    };
}

/// <summary>Stripe's subscription API: it knows whose subscription it is, and it is unpaid.</summary>
internal sealed class UnpaidBilling : IStripeSubscriptionLookup
{
    /// <summary>
    /// Maps a subscription id to a church id. The caller fills it; it starts empty.
    /// </summary>
    public Dictionary<string, string> Subscriptions { get; } = new Dictionary<string, string>();

    /// <summary>
    /// A known subscription id gives a snapshot with status "unpaid" for the mapped church. An
    /// unknown id gives null.
    /// </summary>
    public Task<StripeSubscriptionSnapshot> TryGetAsync(string subscriptionId, CancellationToken cancellationToken)
        => Task.FromResult(Subscriptions.TryGetValue(subscriptionId, out var churchId)
            ? new StripeSubscriptionSnapshot(subscriptionId, string.Empty, "unpaid", churchId, "hosting", string.Empty, null)
            : null);
}
