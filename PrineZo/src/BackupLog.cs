/*
 * Keeps a per-church log of backup, restore, prune, copy and website events as one JSON object per
 * line in a local file, and mirrors it to a MySQL table when the active church has a connection
 * string. Record and AppendFile clean an entry with Prepare, add it to the rows read from the
 * file, drop rows older than the retention cutoff and rewrite the whole file, all under one lock.
 * Load merges local and database rows by Id, pushes rows the database lacks, then merges again
 * with the file so that entries written meanwhile survive. The Text helpers and ToCsv turn the
 * stored codes into localized text for display and export.
 */
using System.Text.Json;
using MySqlConnector;

namespace PrineZo;

public static class BackupLog {
  /// <summary>
  /// Retention window: rows older than this many months before now are dropped on read, write and
  /// merge.
  /// </summary>
  public const int MonthsKept = 12;

  /// <summary>
  /// Kind, Result and Code values are stored as stable codes and only turned into localized text by
  /// KindText, ResultText and DetailText, so saved logs do not depend on the display language.
  /// </summary>
  public const string KindBackup = "backup";
  public const string KindRestore = "restore";
  public const string KindPrune = "prune";
  public const string KindCopy = "copy";
  public const string KindWebsite = "website";

  public const string ResultOk = "ok";
  public const string ResultFailed = "failed";
  public const string ResultSkipped = "skipped";
  public const string ResultCancelled = "cancelled";

  /// <summary>
  /// Detail codes share the "code:" prefix, and DetailText shows any unknown code with that prefix
  /// as a generic message instead of the raw code.
  /// </summary>
  public const string CodeVerify = "code:verify";
  public const string CodeMissing = "code:missing";
  public const string CodeCopy = "code:copy";
  public const string CodePrune = "code:prune";
  public const string CodeCancelled = "code:cancelled";
  public const string CodeNoFolder = "code:nofolder";
  public const string CodeName = "code:name";
  public const string CodePrivilege = "code:privilege";
  public const string CodeNoPassword = "code:nopassword";
  public const string CodeNoConnection = "code:noconnection";
  public const string CodeWebsiteDump = "code:websitedump";
  public const string CodeWebsitePlugin = "code:websiteplugin";
  public const string CodeWebsiteFreePlugin = "code:websitefreeplugin";
  public const string CodeWebsiteAdmin = "code:websiteadmin";
  public const string CodeWebsiteFile = "code:websitefile";
  public const string CodeWebsiteSite = "code:websitesite";
  public const string CodeWebsiteLogin = "code:websitelogin";
  public const string CodeWebsiteOffline = "code:websiteoffline";
  public const string CodeWebsiteTimeout = "code:websitetimeout";

  /// <summary>
  /// Serializes every read and rewrite of a log file within this process; ReadUnlocked and the
  /// write helpers rely on callers holding it.
  /// </summary>
  static readonly object Gate = new();
  /// <summary>
  /// Writes camelCase property names and reads them in any letter case.
  /// </summary>
  static readonly JsonSerializerOptions JsonOptions = new() {
    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    PropertyNameCaseInsensitive = true
  };

  /// <summary>
  /// Never throws: any failure is written to the error log. The local file is written before the
  /// database insert, so the entry is kept locally even when the database cannot be reached.
  /// </summary>
  public static void Record(string kind, string location, long bytes, string result, string detail) {
    try {
      var entry = Prepare(new BackupLogEntry {
        Utc = DateTime.UtcNow,
        Kind = kind ?? string.Empty,
        Location = location ?? string.Empty,
        Bytes = bytes,
        Result = result ?? string.Empty,
        Detail = detail ?? string.Empty
      });
      var church = ChurchId();
      var relativeName = RelativeName(church);
      lock(Gate) {
        // Reading, appending and rewriting under one lock stops two concurrent Record calls from
        // each rewriting the file without the other's entry.
        var rows = ReadUnlocked(PrineZoDataFolder.NewestExisting(relativeName), DateTime.UtcNow);
        rows.Add(entry);
        var cutoff = Cutoff(DateTime.UtcNow);
        rows.RemoveAll(row => row.Utc < cutoff);
        WriteRelative(relativeName, rows);
      }
      // Runs outside the lock so a slow or unreachable database (three second timeouts) does not
      // block other log writers.
      TryInsert(church, entry);
    } catch(Exception exception) {
      SimpleFileLogger.WriteError("A backup log entry was not saved. " + BackupPrivacy.PublicError(exception));
    }
  }

  /// <summary>
  /// Returns the merged rows newest first, or an empty list on any error.
  /// </summary>
  public static IReadOnlyList<BackupLogEntry> Load() {
    try {
      var church = ChurchId();
      var relativeName = RelativeName(church);
      List<BackupLogEntry> local;
      var hadLocalFile = false;
      lock(Gate) {
        var localPath = PrineZoDataFolder.NewestExisting(relativeName);
        hadLocalFile = File.Exists(localPath);
        local = ReadUnlocked(localPath, DateTime.UtcNow);
      }
      // The database read runs outside the lock; on success, remote rows fill in the local list
      // and local rows missing remotely are inserted.
      if(TryReadDatabase(church, out var remote)) {
        local = Merge(local, remote);
        TryInsertMissing(church, local, remote);
        // Once the database was reached, the merged result is written locally even if no local
        // file existed before.
        hadLocalFile = true;
      }
      lock(Gate) {
        // Re-reads the file because Record may have appended while the database was queried; Merge
        // keeps both sets, so those entries are not overwritten.
        var latest = ReadUnlocked(PrineZoDataFolder.NewestExisting(relativeName), DateTime.UtcNow);
        latest = Merge(local, latest);
        if(hadLocalFile || latest.Count > 0) WriteRelative(relativeName, latest);
        local = latest;
      }
      return Filter(local, string.Empty, string.Empty);
    } catch(Exception exception) {
      SimpleFileLogger.WriteError("The backup log could not be read. " + BackupPrivacy.PublicError(exception));
      return Array.Empty<BackupLogEntry>();
    }
  }

  /// <summary>
  /// Same append, prune and rewrite as Record, but for an explicit path and clock and without the
  /// database; a null entry is ignored.
  /// </summary>
  public static void AppendFile(string path, BackupLogEntry entry, DateTime utcNow) {
    if(entry == null) return;
    lock(Gate) {
      var rows = ReadUnlocked(path, utcNow);
      rows.Add(Prepare(entry));
      var cutoff = Cutoff(utcNow);
      rows.RemoveAll(row => row.Utc < cutoff);
      WriteExact(path, rows);
    }
  }

  public static IReadOnlyList<BackupLogEntry> ReadFile(string path, DateTime utcNow) {
    lock(Gate) return ReadUnlocked(path, utcNow);
  }

  /// <summary>
  /// A null, empty or "all" filter value matches every row; other values compare without regard to
  /// case. Rows with the same time are ordered by Id descending so the order stays fixed from one
  /// call to the next.
  /// </summary>
  public static IReadOnlyList<BackupLogEntry> Filter(IEnumerable<BackupLogEntry> rows, string result, string location) {
    var allResults = IsAll(result);
    var allLocations = IsAll(location);
    return (rows ?? Array.Empty<BackupLogEntry>())
      .Where(row => allResults || string.Equals(row.Result, result, StringComparison.OrdinalIgnoreCase))
      .Where(row => allLocations || string.Equals(row.Location, location, StringComparison.OrdinalIgnoreCase))
      .OrderByDescending(row => row.Utc)
      .ThenByDescending(row => row.Id, StringComparer.Ordinal)
      .ToList();
  }

  public static string ToCsv(IEnumerable<BackupLogEntry> rows) {
    var builder = new System.Text.StringBuilder();
    // Starts the text with a byte order mark so programs opening the file see it as UTF-8.
    builder.Append('\uFEFF');
    builder.Append(Quote(Strings.Backup_ColumnDate)); builder.Append(',');
    builder.Append(Quote(Strings.Backup_ColumnType)); builder.Append(',');
    builder.Append(Quote(Strings.Backup_LogLocation)); builder.Append(',');
    builder.Append(Quote(Strings.Backup_LogSize)); builder.Append(',');
    builder.Append(Quote(Strings.Backup_LogResult)); builder.Append(',');
    builder.Append(Quote(Strings.Backup_LogDetail)); builder.Append("\r\n");
    if(rows != null) {
      foreach(var row in rows) {
        builder.Append(Quote(WhenText(row))); builder.Append(',');
        builder.Append(Quote(KindText(row.Kind))); builder.Append(',');
        builder.Append(Quote(row.Location)); builder.Append(',');
        // The size column holds the raw byte count in invariant digits rather than the rounded
        // SizeText form, so it stays numeric in a spreadsheet.
        builder.Append(Quote(row.Bytes.ToString(System.Globalization.CultureInfo.InvariantCulture))); builder.Append(',');
        builder.Append(Quote(ResultText(row.Result))); builder.Append(',');
        builder.Append(Quote(DetailText(row.Detail))); builder.Append("\r\n");
      }
    }
    return builder.ToString();
  }

  public static string WhenText(BackupLogEntry entry) {
    if(entry == null) return string.Empty;
    // Only times marked UTC are converted to local time; times of other kinds are shown as they
    // are.
    var local = entry.Utc.Kind == DateTimeKind.Utc ? entry.Utc.ToLocalTime() : entry.Utc;
    return local.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
  }

  public static string KindText(string kind) {
    if(string.Equals(kind, KindBackup, StringComparison.Ordinal)) return Strings.Backup_LogKindBackup;
    if(string.Equals(kind, KindRestore, StringComparison.Ordinal)) return Strings.Backup_LogKindRestore;
    if(string.Equals(kind, KindPrune, StringComparison.Ordinal)) return Strings.Backup_LogKindPrune;
    if(string.Equals(kind, KindCopy, StringComparison.Ordinal)) return Strings.Backup_LogKindCopy;
    if(string.Equals(kind, KindWebsite, StringComparison.Ordinal)) return Strings.WebsiteBackup_LogKind;
    return kind ?? string.Empty;
  }

  public static string ResultText(string result) {
    if(string.Equals(result, ResultOk, StringComparison.Ordinal)) return Strings.Backup_LogOk;
    if(string.Equals(result, ResultFailed, StringComparison.Ordinal)) return Strings.Backup_LogFailed;
    if(string.Equals(result, ResultSkipped, StringComparison.Ordinal)) return Strings.Backup_LogSkipped;
    if(string.Equals(result, ResultCancelled, StringComparison.Ordinal)) return Strings.Backup_LogCancelled;
    return result ?? string.Empty;
  }

  public static string DetailText(string detail) {
    var text = detail ?? string.Empty;
    if(text.Length == 0) return string.Empty;
    if(string.Equals(text, CodeVerify, StringComparison.Ordinal)) return Strings.Backup_LogVerify;
    if(string.Equals(text, CodeMissing, StringComparison.Ordinal)) return Strings.Backup_LogMissing;
    if(string.Equals(text, CodeCopy, StringComparison.Ordinal)) return Strings.Backup_LogCopyFailed;
    if(string.Equals(text, CodePrune, StringComparison.Ordinal)) return Strings.Backup_LogPruneFailed;
    if(string.Equals(text, CodeCancelled, StringComparison.Ordinal)) return Strings.Backup_LogCancelledDetail;
    if(string.Equals(text, CodeNoFolder, StringComparison.Ordinal)) return Strings.Backup_LogNoFolder;
    if(string.Equals(text, CodeName, StringComparison.Ordinal)) return Strings.Backup_LogName;
    if(string.Equals(text, CodePrivilege, StringComparison.Ordinal)) return Strings.Backup_LogPrivilege;
    if(string.Equals(text, CodeNoPassword, StringComparison.Ordinal)) return Strings.Backup_LogNoPassword;
    if(string.Equals(text, CodeNoConnection, StringComparison.Ordinal)) return Strings.Backup_LogNoConnection;
    if(string.Equals(text, CodeWebsiteDump, StringComparison.Ordinal)) return Strings.WebsiteBackup_DumpFailed;
    if(string.Equals(text, CodeWebsitePlugin, StringComparison.Ordinal)) return Strings.WebsiteBackup_PluginOld;
    if(string.Equals(text, CodeWebsiteFreePlugin, StringComparison.Ordinal)) return Strings.WebsiteBackup_FreePlugin;
    if(string.Equals(text, CodeWebsiteAdmin, StringComparison.Ordinal)) return Strings.WebsiteBackup_AdminOnly;
    if(string.Equals(text, CodeWebsiteFile, StringComparison.Ordinal)) return Strings.WebsiteBackup_FilesFailed;
    if(string.Equals(text, CodeWebsiteSite, StringComparison.Ordinal)) return Strings.WebsiteBackup_NeedSite;
    if(string.Equals(text, CodeWebsiteLogin, StringComparison.Ordinal)) return Strings.WebsiteBackup_NeedLogin;
    if(string.Equals(text, CodeWebsiteOffline, StringComparison.Ordinal)) return Strings.WebsiteBackup_Unreachable;
    if(string.Equals(text, CodeWebsiteTimeout, StringComparison.Ordinal)) return Strings.WebsiteBackup_TimedOut;
    // Any other detail starting with "code:" shows a generic message; free text without the prefix
    // is shown unchanged.
    if(text.StartsWith("code:", StringComparison.Ordinal)) return Strings.Backup_LogGeneric;
    return text;
  }

  /// <summary>
  /// Uses 1024-based steps with at most one decimal: 500 gives bytes, 1536 gives kilobytes "1.5"
  /// (decimal mark from the current culture), and 5242880 gives megabytes "5". Negative sizes count
  /// as 0, and sizes above a megabyte stay in megabytes.
  /// </summary>
  public static string SizeText(long bytes) {
    if(bytes < 0) bytes = 0;
    if(bytes < 1024) return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Backup_LogBytes, bytes);
    if(bytes < 1024L * 1024L) {
      var kilobytes = (bytes / 1024.0).ToString("0.#", System.Globalization.CultureInfo.CurrentCulture);
      return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Backup_LogKilobytes, kilobytes);
    }
    var megabytes = (bytes / 1024.0 / 1024.0).ToString("0.#", System.Globalization.CultureInfo.CurrentCulture);
    return string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.Backup_LogMegabytes, megabytes);
  }

  static DateTime Cutoff(DateTime utcNow) {
    // An unspecified kind is taken as already UTC, while a local time is converted; the cutoff is
    // then twelve months before that instant.
    var utc = utcNow.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(utcNow, DateTimeKind.Utc) : utcNow.ToUniversalTime();
    return utc.AddMonths(-MonthsKept);
  }

  static bool IsAll(string value) {
    return string.IsNullOrEmpty(value) || string.Equals(value, "all", StringComparison.OrdinalIgnoreCase);
  }

  /// <summary>
  /// Skips blank lines, lines that are not valid JSON, rows older than the cutoff and rows without
  /// an Id, and turns null text fields into empty strings, so later code can read Id.Length safely.
  /// Errors opening or reading the file are not caught here.
  /// </summary>
  static List<BackupLogEntry> ReadUnlocked(string path, DateTime utcNow) {
    var rows = new List<BackupLogEntry>();
    if(string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return rows;
    var cutoff = Cutoff(utcNow);
    foreach(var line in File.ReadLines(path)) {
      if(string.IsNullOrWhiteSpace(line)) continue;
      try {
        var row = JsonSerializer.Deserialize<BackupLogEntry>(line, JsonOptions);
        if(row == null) continue;
        row.Id = row.Id ?? string.Empty;
        row.Kind = row.Kind ?? string.Empty;
        row.Location = row.Location ?? string.Empty;
        row.Result = row.Result ?? string.Empty;
        row.Detail = row.Detail ?? string.Empty;
        // Times read without a kind are taken as UTC so they compare correctly with the UTC
        // cutoff.
        if(row.Utc.Kind == DateTimeKind.Unspecified) row.Utc = DateTime.SpecifyKind(row.Utc, DateTimeKind.Utc);
        if(row.Utc < cutoff || string.IsNullOrWhiteSpace(row.Id)) continue;
        rows.Add(row);
      } catch(JsonException) { }
    }
    return rows;
  }

  static void WriteExact(string path, IReadOnlyList<BackupLogEntry> rows) {
    var directory = Path.GetDirectoryName(path);
    if(!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
    // Replaces the whole file with the given rows, in UTF-8 without a byte order mark.
    File.WriteAllText(path, Lines(rows), new System.Text.UTF8Encoding(false));
  }

  static void WriteRelative(string relativeName, IReadOnlyList<BackupLogEntry> rows) {
    PrineZoDataFolder.TryWriteText(relativeName, Lines(rows));
  }

  static string Lines(IReadOnlyList<BackupLogEntry> rows) {
    var builder = new System.Text.StringBuilder();
    // One serialized entry per line; the JSON serializer escapes line breaks inside values, so
    // each entry stays on a single line.
    foreach(var row in rows) builder.AppendLine(JsonSerializer.Serialize(row, JsonOptions));
    return builder.ToString();
  }

  /// <summary>
  /// Returns a new, cleaned copy and leaves the caller's entry unchanged. A blank Id gets a new
  /// 32-hex-digit GUID, local times become UTC, and negative sizes become 0. The length limits
  /// match the column sizes in CreateTableSql, so inserts are not rejected for length.
  /// </summary>
  static BackupLogEntry Prepare(BackupLogEntry entry) {
    var utc = entry.Utc;
    if(utc.Kind == DateTimeKind.Unspecified) utc = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
    else if(utc.Kind == DateTimeKind.Local) utc = utc.ToUniversalTime();
    return new BackupLogEntry {
      Id = string.IsNullOrWhiteSpace(entry.Id) ? Guid.NewGuid().ToString("N") : SanitizeText(entry.Id, 40),
      Utc = utc,
      Kind = SanitizeText(entry.Kind, 20),
      Location = SanitizeText(entry.Location, 500),
      Bytes = entry.Bytes < 0 ? 0 : entry.Bytes,
      Result = SanitizeText(entry.Result, 20),
      Detail = SanitizeText(entry.Detail, 1000)
    };
  }

  static string SanitizeText(string text, int max) {
    var value = (text ?? string.Empty).Replace('\r', ' ').Replace('\n', ' ').Trim();
    // Text that looks like it carries a password or a connection string is replaced as a whole by
    // a fixed message, so those values never reach the log file or the table.
    if(value.Contains("Pwd=", StringComparison.OrdinalIgnoreCase) || value.Contains("Password=", StringComparison.OrdinalIgnoreCase) || value.Contains("connection string", StringComparison.OrdinalIgnoreCase)) {
      value = "The database refused the request.";
    }
    if(value.Length > max) value = value.Substring(0, max);
    return value;
  }

  static string Quote(string value) {
    var text = value ?? string.Empty;
    if(text.Contains(',') || text.Contains('"') || text.Contains('\r') || text.Contains('\n')) {
      // Wraps the value in quotes and doubles inner quotes, so a"b becomes "a""b"; values without
      // a comma, quote or line break are written bare.
      return "\"" + text.Replace("\"", "\"\"") + "\"";
    }
    return text;
  }

  static int ChurchId() {
    // If the active church cannot be read, the log falls back to church 0, that is the file
    // backup-log-0.jsonl and church_id 0 in the table.
    try { return ChurchTenantService.Instance.ActiveTenantId; } catch(Exception) { return 0; }
  }

  static string RelativeName(int churchId) {
    return "backup-log-" + churchId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".jsonl";
  }

  /// <summary>
  /// Returns null when the active church has no connection string, which the callers treat as
  /// having no database and stop quietly. The connection timeout is cut to three seconds so logging
  /// does not stall.
  /// </summary>
  static MySqlConnection OpenMirror() {
    var source = ChurchTenantService.Instance.ActiveConnectionString;
    if(string.IsNullOrWhiteSpace(source)) return null;
    var builder = new MySqlConnectionStringBuilder(source) { ConnectionTimeout = 3U };
    var connection = TestRun.OpenConnection(builder.ConnectionString);
    connection.Open();
    return connection;
  }

  static void TryInsert(int churchId, BackupLogEntry entry) {
    try {
      using(var connection = OpenMirror()) {
        if(connection == null) return;
        EnsureTable(connection);
        Insert(connection, churchId, entry);
      }
    } catch(Exception exception) {
      SimpleFileLogger.WriteError("The backup log was not copied to the database. " + BackupPrivacy.PublicError(exception));
    }
  }

  /// <summary>
  /// Returns true with the rows (possibly none) only when the query succeeded; on no connection or
  /// any error it returns false with an empty list, so Load keeps local rows only. Only rows of
  /// this church inside the retention window are read.
  /// </summary>
  static bool TryReadDatabase(int churchId, out List<BackupLogEntry> rows) {
    rows = new List<BackupLogEntry>();
    try {
      using(var connection = OpenMirror()) {
        if(connection == null) return false;
        EnsureTable(connection);
        using(var command = new MySqlCommand("SELECT local_id, event_utc, event_kind, location, size_bytes, result, detail FROM backup_log WHERE church_id = @church AND event_utc >= @cutoff", connection)) {
          command.CommandTimeout = 3;
          command.Parameters.AddWithValue("@church", churchId);
          command.Parameters.AddWithValue("@cutoff", Cutoff(DateTime.UtcNow));
          using(var reader = command.ExecuteReader()) {
            while(reader.Read()) {
              var utc = reader.GetDateTime(1);
              rows.Add(new BackupLogEntry {
                Id = reader.GetString(0),
                Utc = DateTime.SpecifyKind(utc, DateTimeKind.Utc),
                Kind = reader.GetString(2),
                Location = reader.GetString(3),
                Bytes = reader.GetInt64(4),
                Result = reader.GetString(5),
                Detail = reader.GetString(6)
              });
            }
          }
        }
        return true;
      }
    } catch(Exception exception) {
      SimpleFileLogger.WriteError("The backup log could not be read from the database. " + BackupPrivacy.PublicError(exception));
      return false;
    }
  }

  static void TryInsertMissing(int churchId, IReadOnlyList<BackupLogEntry> local, IReadOnlyList<BackupLogEntry> remote) {
    try {
      var known = new HashSet<string>(StringComparer.Ordinal);
      // Ids already in the database are collected first; HashSet.Add then returns false for them
      // and for repeated local Ids, so each missing row is inserted once.
      foreach(var row in remote) if(row.Id.Length > 0) known.Add(row.Id);
      using(var connection = OpenMirror()) {
        if(connection == null) return;
        EnsureTable(connection);
        foreach(var row in local) {
          if(row.Id.Length == 0 || !known.Add(row.Id)) continue;
          Insert(connection, churchId, row);
        }
      }
    } catch(Exception exception) {
      SimpleFileLogger.WriteError("The backup log was not copied to the database. " + BackupPrivacy.PublicError(exception));
    }
  }

  /// <summary>
  /// Rows are keyed by Id, and local rows are added second, so for an Id present on both sides the
  /// local copy wins. Rows without an Id or older than the cutoff are dropped, and the result is
  /// unordered.
  /// </summary>
  static List<BackupLogEntry> Merge(List<BackupLogEntry> local, List<BackupLogEntry> remote) {
    var rows = new Dictionary<string, BackupLogEntry>(StringComparer.Ordinal);
    foreach(var row in remote) if(row.Id.Length > 0) rows[row.Id] = row;
    foreach(var row in local) if(row.Id.Length > 0) rows[row.Id] = row;
    var cutoff = Cutoff(DateTime.UtcNow);
    return rows.Values.Where(row => row.Utc >= cutoff).ToList();
  }

  /// <summary>
  /// Public entry point that creates the table for the active church; failures are logged, not
  /// thrown.
  /// </summary>
  public static void EnsureChurchTable() {
    try {
      using(var connection = OpenMirror()) {
        if(connection == null) return;
        EnsureTable(connection);
      }
    } catch(Exception exception) {
      SimpleFileLogger.LogError("The backup log table was not created.", exception);
    }
  }

  static void EnsureTable(MySqlConnection connection) {
    using(var command = new MySqlCommand(CreateTableSql, connection)) {
      command.CommandTimeout = 3;
      PrineZoDatabase.TryEnsureTable(command);
    }
  }

  static void Insert(MySqlConnection connection, int churchId, BackupLogEntry entry) {
    // INSERT IGNORE together with the primary key (church_id, local_id) makes inserting an entry
    // the database already has do nothing, so repeated mirroring does not duplicate rows.
    using(var command = new MySqlCommand("INSERT IGNORE INTO backup_log (church_id, local_id, event_utc, event_kind, location, size_bytes, result, detail) VALUES (@church, @id, @utc, @kind, @location, @bytes, @result, @detail)", connection)) {
      command.CommandTimeout = 3;
      command.Parameters.AddWithValue("@church", churchId);
      command.Parameters.AddWithValue("@id", entry.Id);
      command.Parameters.AddWithValue("@utc", DateTime.SpecifyKind(entry.Utc, DateTimeKind.Utc));
      command.Parameters.AddWithValue("@kind", entry.Kind);
      command.Parameters.AddWithValue("@location", entry.Location);
      command.Parameters.AddWithValue("@bytes", entry.Bytes);
      command.Parameters.AddWithValue("@result", entry.Result);
      command.Parameters.AddWithValue("@detail", entry.Detail);
      command.ExecuteNonQuery();
    }
  }

  /// <summary>
  /// DATETIME(3) keeps milliseconds, and the column lengths are the same limits that Prepare
  /// applies.
  /// </summary>
  const string CreateTableSql =
    "CREATE TABLE IF NOT EXISTS backup_log (" +
    "church_id INT NOT NULL, local_id VARCHAR(40) NOT NULL, event_utc DATETIME(3) NOT NULL, " +
    "event_kind VARCHAR(20) NOT NULL, location VARCHAR(500) NOT NULL, size_bytes BIGINT NOT NULL, " +
    "result VARCHAR(20) NOT NULL, detail VARCHAR(1000) NOT NULL, PRIMARY KEY (church_id, local_id)" +
    ") ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";
}
