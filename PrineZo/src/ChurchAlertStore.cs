/*
 * Keeps a queue of church web-push alerts and their settings in MySQL, and asks the church website
 * to send the queued alerts. Each public method opens the shared database connection, runs its
 * queries and closes it in a finally block, so one method's Open/Close pair must not run inside
 * another's. Settings live in a single row with id 1, which holds reminder and livestream
 * switches, a reminder window in hours and a dispatch token. Alerts come from manual posts,
 * upcoming church events or a live Mux stream, and topic and banner readers report on them. After
 * queuing, PingWebsite posts the token to the site so it dispatches without waiting for its cron.
 */
using System.Data.Common;
using System.Net.Http;
using System.Security.Cryptography;
using MySqlConnector;

namespace PrineZo;

public static class ChurchAlertStore
{
    /// <summary>
    /// One shared client serves every dispatch ping; the 8 second timeout bounds how long the
    /// synchronous Send in PingWebsite can block its caller.
    /// </summary>
    private static readonly HttpClient Http = new()
    {
        Timeout = TimeSpan.FromSeconds(8)
    };

    /// <summary>
    /// Creates the alert tables and the settings row if they are absent, then closes the
    /// connection, so callers must call this before their own Open rather than while connected.
    /// </summary>
    public static void EnsureTables()
    {
        if (!Open())
        {
            return;
        }

        try
        {
            EnsureSchema();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Church alert tables were not created.", ex);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// EnsureTables runs first and closes its connection, so the Open below starts a fresh pair;
    /// any failure gives a default settings object instead of an exception.
    /// </summary>
    public static ChurchAlertSettings ReadSettings()
    {
        EnsureTables();

        if (!Open())
        {
            return new ChurchAlertSettings();
        }

        try
        {
            return ReadSettingsOpen();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Church alert settings were not read.", ex);
            return new ChurchAlertSettings();
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// The window is clamped to 1..48 hours, so 0 is stored as 1 and 72 as 48. The UPDATE only
    /// touches row 1, which EnsureTables inserts beforehand, so a save finds a row to change.
    /// </summary>
    public static void SaveSettings(bool remindersEnabled, int reminderHours, bool livestreamEnabled)
    {
        var hours = Math.Clamp(reminderHours, 1, 48);
        EnsureTables();

        if (!Open())
        {
            return;
        }

        try
        {
            using var cmd = new MySqlCommand(
                "UPDATE web_push_settings SET reminders_enabled = @reminders, reminder_hours = @hours, livestream_enabled = @live WHERE setting_id = 1",
                PrineZoDatabase.MelronorConnection);

            cmd.Parameters.AddWithValue("@reminders", remindersEnabled ? 1 : 0);
            cmd.Parameters.AddWithValue("@hours", hours);
            cmd.Parameters.AddWithValue("@live", livestreamEnabled ? 1 : 0);
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Church alert settings were not saved.", ex);
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Manual alerts are tagged with source "manual", carry no event id and always ping the website
    /// when the insert succeeds.
    /// </summary>
    public static bool QueueManual(string title, string body, string? url, string topics, bool urgent,
        DateTime? scheduledAt, string? createdBy)
    {
        return Queue(title, body, url, topics, urgent, scheduledAt, createdBy, "manual", null, true);
    }

    /// <summary>
    /// ReadSettings opens and closes its own connection, so it has to finish before the Open below.
    /// </summary>
    public static void QueueDueReminders()
    {
        var settings = ReadSettings();

        if (!settings.RemindersEnabled)
        {
            return;
        }

        if (!Open())
        {
            return;
        }

        try
        {
            // One INSERT...SELECT queues a reminder for every event starting after now and within
            // the window. An event with no group goes to topic "all" and is public; one with group
            // 5 goes to "g:5" and is not public. Each reminder expires 12 hours after the event
            // starts. With a 2 hour window, an event at 10:00 first qualifies at 8:00. Once a
            // reminder exists, the NOT EXISTS check skips that event on later runs, as long as the
            // reminder was created less than 7 days before the start.
            using var cmd = new MySqlCommand(
                """
                    INSERT INTO web_push_alerts
                        (title, body, url, topics, urgent, scheduled_at, created_by, status, source, event_id, public_alert, expires_at)
                    SELECT
                        LEFT(e.event_name, 120),
                        LEFT(CONCAT(e.event_name, ' starts at ', DATE_FORMAT(e.start_datetime, '%Y-%m-%d %H:%i'), '.'), 500),
                        NULL,
                        CASE WHEN e.notification_id IS NULL OR e.notification_id = 0 THEN 'all' ELSE CONCAT('g:', e.notification_id) END,
                        0,
                        NULL,
                        'LorleVel™',
                        'pending',
                        'event',
                        e.event_id,
                        CASE WHEN e.notification_id IS NULL OR e.notification_id = 0 THEN 1 ELSE 0 END,
                        DATE_ADD(e.start_datetime, INTERVAL 12 HOUR)
                    FROM church_events e
                    WHERE e.start_datetime IS NOT NULL
                      AND e.start_datetime > NOW()
                      AND e.start_datetime <= DATE_ADD(NOW(), INTERVAL @hours HOUR)
                      AND NOT EXISTS (
                          SELECT 1 FROM web_push_alerts a
                          WHERE a.source = 'event' AND a.event_id = e.event_id
                            AND a.created_at > DATE_SUB(e.start_datetime, INTERVAL 7 DAY)
                      )
                    """,
                PrineZoDatabase.MelronorConnection);

            // The stored hours are clamped again here, so a value outside 1..48 written straight
            // to the table cannot widen the window.
            cmd.Parameters.AddWithValue("@hours", Math.Clamp(settings.ReminderHours, 1, 48));
            cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Event reminders were not queued.", ex);
        }
        finally
        {
            Close();
        }

        // The ping runs after Close, because it reads settings through its own Open/Close pair. It
        // is sent even when no rows were inserted or the insert failed.
        PingWebsite();
    }

    /// <summary>
    /// Livestream alerts are only queued while the active stream provider id is exactly "Mux",
    /// compared ordinally.
    /// </summary>
    public static void TryQueueLivestream()
    {
        if (!string.Equals(StreamProviders.ActiveId(), "Mux", StringComparison.Ordinal))
        {
            return;
        }

        var settings = ReadSettings();

        if (!settings.LivestreamEnabled)
        {
            return;
        }

        if (!Open())
        {
            return;
        }

        try
        {
            // A 30 minute throttle: if any livestream alert was created in that time, the method
            // returns inside the try. The finally still closes the connection, but PingWebsite
            // below is skipped.
            using (var recentCmd = new MySqlCommand(
                "SELECT COUNT(*) FROM web_push_alerts WHERE source = 'livestream' AND created_at > DATE_SUB(NOW(), INTERVAL 30 MINUTE)",
                PrineZoDatabase.MelronorConnection))
            {
                var recent = recentCmd.ExecuteScalar();
                if (recent != null && recent != DBNull.Value &&
                    Convert.ToInt32(recent, System.Globalization.CultureInfo.InvariantCulture) > 0)
                {
                    return;
                }

                // An empty watch address falls back to the church website address so the alert
                // still links somewhere.
                var watchUrl = StreamProviders.CurrentWatchUrl();
                if (string.IsNullOrWhiteSpace(watchUrl))
                {
                    watchUrl = ChurchTenantService.Instance.PreferredWebsiteUrl;
                }

                // InsertOpen is called directly rather than through Queue, because Queue would
                // open and close the connection already held here. The alert goes to "all", is not
                // urgent and is sent immediately.
                InsertOpen(Strings.Get("ChurchAlert_LiveTitle"), Strings.Get("ChurchAlert_LiveBody"), watchUrl, "all",
                    false, null, "LorleVel™", "livestream", null);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The MUX.com livestream alert was not queued.", ex);
        }
        finally
        {
            Close();
        }

        PingWebsite();
    }

    /// <summary>
    /// Builds one row per topic that has subscribers or alert history, with a readable name and the
    /// counts of subscribers, deliveries and clicks.
    /// </summary>
    public static IReadOnlyList<ChurchAlertTopicStat> TopicStats()
    {
        EnsureTables();

        if (!Open())
        {
            return [];
        }

        try
        {
            // Display names are keyed by topic token: "all" gets a localized label, groups become
            // "g:<id>" and teams become "t:<id>".
            var names = new Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["all"] = Strings.Get("WebsiteAlertStats_AllChurchNews")
            };

            using (var cmd = new MySqlCommand("SELECT NotificationId, GroupName FROM notification_groups", PrineZoDatabase.MelronorConnection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    names["g:" + reader.GetInt32(0).ToString(System.Globalization.CultureInfo.InvariantCulture)] = reader.GetString(1);
                }
            }

            // Team lookup failures are swallowed, so stats are still returned and team topics show
            // their raw "t:" token as the name.
            try
            {
                using var cmd = new MySqlCommand("SELECT team_id, name FROM teams", PrineZoDatabase.MelronorConnection);
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    names["t:" + reader.GetInt32(0).ToString(System.Globalization.CultureInfo.InvariantCulture)] = reader.GetString(1);
                }
            }
            catch (Exception)
            {
            }

            var subscribers = new Dictionary<string, int>(StringComparer.Ordinal);
            using (var cmd = new MySqlCommand("SELECT topics FROM web_push_subscriptions", PrineZoDatabase.MelronorConnection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A subscription listing several topics counts once toward each of its tokens.
                    foreach (var topic in ChurchAlertRules.Tokens(reader.GetString(0)))
                    {
                        subscribers[topic] = subscribers.TryGetValue(topic, out var current) ? current + 1 : 1;
                    }
                }
            }

            var delivered = new Dictionary<string, int>(StringComparer.Ordinal);
            var clicked = new Dictionary<string, int>(StringComparer.Ordinal);
            using (var cmd = new MySqlCommand("SELECT topics, delivered_count, clicked_count FROM web_push_alerts", PrineZoDatabase.MelronorConnection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var deliveredRows = reader.GetInt32(1);
                    var clickedRows = reader.GetInt32(2);
                    // An alert's full delivered and clicked counts are added to every topic it
                    // named. An alert for "all" and "g:3" with 10 deliveries adds 10 to both, so
                    // per-topic totals can exceed the number of alerts sent.
                    foreach (var topic in ChurchAlertRules.Tokens(reader.GetString(0)))
                    {
                        delivered[topic] = delivered.TryGetValue(topic, out var current) ? current + deliveredRows : deliveredRows;
                        clicked[topic] = clicked.TryGetValue(topic, out var currentClick) ? currentClick + clickedRows : clickedRows;
                    }
                }
            }

            // Topics come from subscribers and delivery history. Clicked keys always match
            // delivered keys, so they need no separate union.
            var topics = new HashSet<string>(subscribers.Keys, StringComparer.Ordinal);
            topics.UnionWith(delivered.Keys);

            var rows = new List<ChurchAlertTopicStat>();
            // Rows are ordered by display name, ignoring case under the current culture, and fall
            // back to the raw token when no name is known.
            foreach (var topic in topics.OrderBy(item => names.TryGetValue(item, out var name) ? name : item, StringComparer.CurrentCultureIgnoreCase))
            {
                rows.Add(new ChurchAlertTopicStat
                {
                    Topic = names.TryGetValue(topic, out var name) ? name : topic,
                    Subscribers = subscribers.TryGetValue(topic, out var current) ? current : 0,
                    Delivered = delivered.TryGetValue(topic, out var deliveredCount) ? deliveredCount : 0,
                    Clicked = clicked.TryGetValue(topic, out var clickedCount) ? clickedCount : 0
                });
            }

            return rows;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Website alert counts were not read.", ex);
            return [];
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Unlike the other readers, this method does not call EnsureTables first. If the query fails,
    /// the error is logged and an empty list comes back.
    /// </summary>
    public static IReadOnlyList<ChurchAlertBannerItem> ActiveBanners(bool publicOnly)
    {
        if (!Open())
        {
            return [];
        }

        try
        {
            // A banner qualifies when it has not expired, its scheduled time has passed or was
            // never set, and its status is pending or sent.
            var where = """
                    SELECT alert_id, title, body, urgent
                    FROM web_push_alerts
                    WHERE (expires_at IS NULL OR expires_at > NOW())
                      AND (scheduled_at IS NULL OR scheduled_at <= NOW())
                      AND status IN ('pending', 'sent')
                    """;

            // Only fixed text is appended, so the query stays free of caller input. Banners are
            // limited to 8, urgent ones first, then newest.
            if (publicOnly)
            {
                where += " AND public_alert = 1";
            }

            where += " ORDER BY urgent DESC, alert_id DESC LIMIT 8";

            using var cmd = new MySqlCommand(where, PrineZoDatabase.MelronorConnection);
            using var reader = cmd.ExecuteReader();
            var rows = new List<ChurchAlertBannerItem>();

            while (reader.Read())
            {
                rows.Add(new ChurchAlertBannerItem
                {
                    AlertId = reader.GetInt32(0),
                    Title = reader.GetString(1),
                    Body = reader.GetString(2),
                    Urgent = reader.GetInt32(3) != 0
                });
            }

            return rows;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Church alert banners were not read.", ex);
            return [];
        }
        finally
        {
            Close();
        }
    }

    /// <summary>
    /// Maps subscriber choices to a topic string using group and team ids looked up by name. If the
    /// database cannot be opened, ChurchAlertRules.TopicsFor still runs with empty lookups.
    /// </summary>
    public static string TopicsForChoices(IEnumerable<ChurchAlertRules.Choice> choices, bool allChurchNews)
    {
        var groupIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        var teamIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        if (!Open())
        {
            return ChurchAlertRules.TopicsFor(choices, allChurchNews, groupIds, teamIds);
        }

        try
        {
            using (var cmd = new MySqlCommand("SELECT NotificationId, GroupName FROM notification_groups", PrineZoDatabase.MelronorConnection))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Names are matched case-insensitively, and when two groups share a name the
                    // later row's id wins.
                    groupIds[reader.GetString(1)] = reader.GetInt32(0);
                }
            }

            // A failed team lookup is ignored, leaving the team map empty while the group ids
            // already read are kept.
            try
            {
                using var cmd = new MySqlCommand("SELECT team_id, name FROM teams", PrineZoDatabase.MelronorConnection);
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    teamIds[reader.GetString(1)] = reader.GetInt32(0);
                }
            }
            catch (Exception)
            {
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Church alert topics were not read.", ex);
        }
        finally
        {
            Close();
        }

        return ChurchAlertRules.TopicsFor(choices, allChurchNews, groupIds, teamIds);
    }

    /// <summary>
    /// Wraps InsertOpen in its own EnsureTables and Open/Close pair. It returns false if the
    /// connection cannot be opened or the insert throws, and pings only after a successful insert
    /// when asked to.
    /// </summary>
    private static bool Queue(string title, string body, string? url, string topics, bool urgent,
        DateTime? scheduledAt, string? createdBy, string source, int? eventId, bool ping)
    {
        EnsureTables();

        if (!Open())
        {
            return false;
        }

        bool queued;

        try
        {
            queued = InsertOpen(title, body, url, topics, urgent, scheduledAt, createdBy, source, eventId);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The website alert was not queued.", ex);
            queued = false;
        }
        finally
        {
            Close();
        }

        // The ping runs after Close, because PingWebsite reads settings through its own connection
        // pair.
        if (queued && ping)
        {
            PingWebsite();
        }

        return queued;
    }

    /// <summary>
    /// Requires an open connection and returns true only when exactly one row was inserted.
    /// </summary>
    private static bool InsertOpen(string title, string body, string? url, string topics, bool urgent,
        DateTime? scheduledAt, string? createdBy, string source, int? eventId)
    {
        // Blank topics become "all", and the public flag below is derived from this normalized
        // value.
        var topicValue = string.IsNullOrWhiteSpace(topics) ? "all" : topics.Trim();
        // Alerts expire 168 hours (7 days) after sending if urgent, or 12 hours otherwise. The
        // time counts from the scheduled time, or from now when none is set. A non-urgent alert
        // scheduled for 18:00 expires at 06:00 the next day.
        var expires = urgent ? 168 : 12;

        using var cmd = new MySqlCommand(
            """
                INSERT INTO web_push_alerts
                    (title, body, url, topics, urgent, scheduled_at, created_by, status, source, event_id, public_alert, expires_at)
                VALUES
                    (@title, @body, @url, @topics, @urgent, @scheduled, @createdBy, 'pending', @source, @eventId, @publicAlert,
                     DATE_ADD(COALESCE(@scheduled, NOW()), INTERVAL @hours HOUR))
                """,
            PrineZoDatabase.MelronorConnection);

        // Each text field is cut to its column width in web_push_alerts (120, 500, 500, 1000,
        // 128), so overlong input is shortened rather than rejected. Blank url and createdBy
        // become NULL.
        cmd.Parameters.AddWithValue("@title", Trim(title, 120));
        cmd.Parameters.AddWithValue("@body", Trim(body, 500));
        cmd.Parameters.AddWithValue("@url", string.IsNullOrWhiteSpace(url) ? DBNull.Value : Trim(url.Trim(), 500));
        cmd.Parameters.AddWithValue("@topics", Trim(topicValue, 1000));
        cmd.Parameters.AddWithValue("@urgent", urgent ? 1 : 0);
        cmd.Parameters.AddWithValue("@scheduled", scheduledAt.HasValue ? scheduledAt.Value : DBNull.Value);
        cmd.Parameters.AddWithValue("@createdBy", string.IsNullOrWhiteSpace(createdBy) ? DBNull.Value : Trim(createdBy.Trim(), 128));
        cmd.Parameters.AddWithValue("@source", source);
        cmd.Parameters.AddWithValue("@eventId", eventId.HasValue ? eventId.Value : DBNull.Value);
        cmd.Parameters.AddWithValue("@publicAlert", ChurchAlertRules.IsPublic(topicValue) ? 1 : 0);
        cmd.Parameters.AddWithValue("@hours", expires);

        return cmd.ExecuteNonQuery() == 1;
    }

    /// <summary>
    /// Each CREATE TABLE IF NOT EXISTS is a no-op when the table is already there, so this method
    /// can run on every EnsureTables call.
    /// </summary>
    private static void EnsureSchema()
    {
        PrineZoDatabase.TryEnsureTable(new MySqlCommand(
            """
                CREATE TABLE IF NOT EXISTS web_push_subscriptions (
                    subscription_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    endpoint VARCHAR(512) NOT NULL,
                    p256dh VARCHAR(255) NOT NULL,
                    auth_key VARCHAR(255) NOT NULL,
                    topics VARCHAR(1000) NOT NULL DEFAULT 'all',
                    person_id INT NULL,
                    created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    last_success DATETIME NULL,
                    UNIQUE KEY uq_web_push_endpoint (endpoint(191))
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
                """,
            PrineZoDatabase.MelronorConnection));

        PrineZoDatabase.TryEnsureTable(new MySqlCommand(
            """
                CREATE TABLE IF NOT EXISTS web_push_alerts (
                    alert_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
                    title VARCHAR(120) NOT NULL,
                    body VARCHAR(500) NOT NULL,
                    url VARCHAR(500) NULL,
                    topics VARCHAR(1000) NOT NULL DEFAULT 'all',
                    urgent TINYINT(1) NOT NULL DEFAULT 0,
                    scheduled_at DATETIME NULL,
                    created_by VARCHAR(128) NULL,
                    status VARCHAR(20) NOT NULL DEFAULT 'pending',
                    delivered_count INT NOT NULL DEFAULT 0,
                    failed_count INT NOT NULL DEFAULT 0,
                    clicked_count INT NOT NULL DEFAULT 0,
                    source VARCHAR(32) NOT NULL DEFAULT 'manual',
                    event_id INT NULL,
                    public_alert TINYINT(1) NOT NULL DEFAULT 1,
                    created_at DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
                    sent_at DATETIME NULL,
                    expires_at DATETIME NULL,
                    KEY idx_web_push_alerts_due (status, scheduled_at)
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
                """,
            PrineZoDatabase.MelronorConnection));

        PrineZoDatabase.TryEnsureTable(new MySqlCommand(
            """
                CREATE TABLE IF NOT EXISTS web_push_settings (
                    setting_id TINYINT NOT NULL PRIMARY KEY,
                    reminders_enabled TINYINT(1) NOT NULL DEFAULT 1,
                    reminder_hours INT NOT NULL DEFAULT 2,
                    livestream_enabled TINYINT(1) NOT NULL DEFAULT 1,
                    dispatch_token VARCHAR(64) NOT NULL DEFAULT ''
                ) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4
                """,
            PrineZoDatabase.MelronorConnection));

        // INSERT IGNORE creates settings row 1 with defaults and a new token only if no row with
        // that id exists. An existing row keeps its values.
        using (var cmd = new MySqlCommand(
            "INSERT IGNORE INTO web_push_settings (setting_id, reminders_enabled, reminder_hours, livestream_enabled, dispatch_token) VALUES (1, 1, 2, 1, @token)",
            PrineZoDatabase.MelronorConnection))
        {
            cmd.Parameters.AddWithValue("@token", NewToken());
            cmd.ExecuteNonQuery();
        }

        // A row that exists but has an empty or NULL token gets a fresh one. A new token is
        // generated on every call but stored only when needed.
        using var blank = new MySqlCommand(
            "UPDATE web_push_settings SET dispatch_token = @token WHERE setting_id = 1 AND (dispatch_token IS NULL OR dispatch_token = '')",
            PrineZoDatabase.MelronorConnection);

        blank.Parameters.AddWithValue("@token", NewToken());
        blank.ExecuteNonQuery();
    }

    /// <summary>
    /// Requires an open connection. A missing row 1 gives a default settings object, and a NULL
    /// token reads as an empty string.
    /// </summary>
    private static ChurchAlertSettings ReadSettingsOpen()
    {
        using var cmd = new MySqlCommand(
            "SELECT reminders_enabled, reminder_hours, livestream_enabled, dispatch_token FROM web_push_settings WHERE setting_id = 1",
            PrineZoDatabase.MelronorConnection);

        using var reader = cmd.ExecuteReader();

        if (!reader.Read())
        {
            return new ChurchAlertSettings();
        }

        return new ChurchAlertSettings
        {
            RemindersEnabled = reader.GetInt32(0) != 0,
            ReminderHours = reader.GetInt32(1),
            LivestreamEnabled = reader.GetInt32(2) != 0,
            DispatchToken = reader.IsDBNull(3) ? string.Empty : reader.GetString(3)
        };
    }

    /// <summary>
    /// The dispatch request is only sent when the website address parses as a dispatch URI and a
    /// token exists. Every other outcome is logged as a warning rather than thrown. ReadSettings
    /// opens its own connection, so this method must run with the connection closed.
    /// </summary>
    private static void PingWebsite()
    {
        var settings = ReadSettings();
        var raw = ChurchTenantService.Instance.PreferredWebsiteUrl?.Trim() ?? string.Empty;

        if (!ChurchAlertRules.TryDispatchUri(raw, out var target) || target == null)
        {
            var reason = raw.Length == 0
                ? "The church website address is blank."
                : "The church website address is not a full web address.";

            SimpleFileLogger.LogWarning(
                "The website was not asked to send church alerts. " + reason + " The website cron still sends them.", null);
            return;
        }

        if (settings.DispatchToken.Length == 0)
        {
            SimpleFileLogger.LogWarning(
                "The website was not asked to send church alerts. No dispatch token is saved in web_push_settings. The website cron still sends them.", null);
            return;
        }

        try
        {
            // The token travels in the X-Lorlevel-Alert-Token header of an empty POST. The send is
            // synchronous and limited by the shared client's 8 second timeout.
            using var request = new HttpRequestMessage(HttpMethod.Post, target);
            request.Headers.TryAddWithoutValidation("X-Lorlevel-Alert-Token", settings.DispatchToken);

            using var response = Http.Send(request);

            // A non-success status is logged with its code and target; a 403 points to a token
            // mismatch, as the message says.
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning(
                    "The website refused the request to send church alerts. HTTP " + ((int)response.StatusCode).ToString() +
                    " from " + target + ". A 403 means the dispatch token in web_push_settings does not match. The website cron still sends them.", null);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning(
                "The website was not asked to send church alerts. The website cron still sends them.", ex);
        }
    }

    /// <summary>
    /// 24 random bytes from the cryptographic generator give 48 lowercase hex characters, which fit
    /// the VARCHAR(64) dispatch_token column.
    /// </summary>
    private static string NewToken()
    {
        return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    }

    /// <summary>
    /// Null becomes an empty string, and longer text keeps its first max characters, so a
    /// 130-character title becomes its first 120.
    /// </summary>
    private static string Trim(string value, int max)
    {
        var text = value ?? string.Empty;
        return text.Length <= max ? text : text[..max];
    }

    /// <summary>
    /// Connects the shared database instance. Every caller must pair a successful Open with Close
    /// in a finally block.
    /// </summary>
    private static bool Open()
    {
        return PrineZoDatabase.Instance.ConnectToMySqlDatabase(PrineZoDatabase.ConnectionAuthorization);
    }

    private static void Close()
    {
        PrineZoDatabase.Instance.DisconnectFromMySqlDatabase();
    }
}
