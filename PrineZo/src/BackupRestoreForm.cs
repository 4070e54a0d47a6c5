/*
 * Gathers the pieces a MySQL backup and a website copy rely on. SqlScript is stateless: it turns
 * values and names into MySQL text, removes DEFINER clauses from CREATE statements, and cuts a
 * script back into single statements while respecting DELIMITER lines, quotes and comments.
 * SshWebsiteFiles keeps one SftpClient that Connect must open before any transfer. List and Delete
 * quietly do nothing without that client, while the transfer methods that reach the server throw
 * InvalidOperationException. SwbakRead owns a backup's SQL stream and the file at its gzip path,
 * and releases both on Dispose.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using MySqlConnector;

namespace PrineZo;

public static class SqlScript
{
    /// <summary>
    /// Wraps the name in backticks and doubles any backtick inside it, so a`b becomes `a``b`; a
    /// null name gives a pair of backticks.
    /// </summary>
    public static string QuoteName(string name) => "`" + (name ?? string.Empty).Replace("`", "``", StringComparison.Ordinal) + "`";

    /// <summary>
    /// Accepts only names of 1 to 64 characters that start with a letter and contain only letters,
    /// digits or underscores; sales_2024 passes while 2024sales and my-db fail. char.IsLetter also
    /// accepts non-ASCII letters.
    /// </summary>
    public static bool IsSafeDatabaseName(string name)
    {
        if (string.IsNullOrEmpty(name) || name.Length > 64 || !char.IsLetter(name[0])) return false;
        foreach (char c in name) if (!char.IsLetterOrDigit(c) && c != '_') return false;
        return true;
    }

    /// <summary>
    /// Picks the literal form by runtime type. The order matters, because the specific types must
    /// be matched before the catch-all at the end, which would otherwise quote them as text.
    /// </summary>
    public static string Literal(object? value)
    {
        if (value is null || value == DBNull.Value) return "NULL";
        // MySqlDateTime is written field by field with a six-digit microsecond fraction rather
        // than being converted to DateTime first.
        if (value is MySqlDateTime dt) return string.Format(System.Globalization.CultureInfo.InvariantCulture,
            "'{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.{6:000000}'", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Microsecond);
        // Binary data becomes a hex literal rather than a quoted string, so its bytes need no
        // escaping.
        if (value is byte[] bytes) return Hex(bytes);
        if (value is bool b) return b ? "1" : "0";
        if (value is DateTime d) return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture) + "'";
        // Offsets are turned into UTC before formatting, because the literal carries no zone.
        if (value is DateTimeOffset o) return "'" + o.UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture) + "'";
        if (value is TimeSpan span) return "'" + FormatTime(span) + "'";
        // G9 and G17 give round-trip precision for float and double, and the invariant culture
        // keeps the dot as decimal separator.
        if (value is float f) return f.ToString("G9", System.Globalization.CultureInfo.InvariantCulture);
        if (value is double g) return g.ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
        if (value is decimal dec) return dec.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Integer types are written unquoted; Convert.ToString does not return null for these
        // boxed numbers, so the NULL fallback is not reached here.
        if (value is byte or sbyte or short or ushort or int or uint or long or ulong) return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "NULL";
        if (value is string text) return "'" + MySqlHelper.EscapeString(text) + "'";
        if (value is Guid guid) return "'" + guid.ToString("D") + "'";
        // Any other type is written as its invariant-culture text, escaped and quoted like a
        // string.
        return "'" + MySqlHelper.EscapeString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty) + "'";
    }

    /// <summary>
    /// Removes DEFINER = account from a CREATE statement. For CREATE DEFINER=`root`@`localhost`
    /// TRIGGER t the result is CREATE  TRIGGER t, with two spaces, because the whitespace on both
    /// sides of the clause is kept.
    /// </summary>
    public static string StripDefiner(string createStatement)
    {
        if (string.IsNullOrEmpty(createStatement)) return string.Empty;
        var sb = new StringBuilder(createStatement.Length);
        int i = 0;
        while (i < createStatement.Length)
        {
            // MatchesWord needs word boundaries, so DEFINERS or MY_DEFINER are copied unchanged. A
            // DEFINER not followed by = (after optional whitespace) is also copied, one character
            // at a time.
            if (MatchesWord(createStatement, i, "DEFINER"))
            {
                int j = i + "DEFINER".Length;
                while (j < createStatement.Length && char.IsWhiteSpace(createStatement[j])) j++;
                if (j < createStatement.Length && createStatement[j] == '=')
                {
                    // Resumes just after the account, dropping the keyword, the = and the
                    // user@host text.
                    i = SkipDefinerAccount(createStatement, j + 1);
                    continue;
                }
            }
            sb.Append(createStatement[i]);
            i++;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Splits a script into trimmed statements with comments removed. In DELIMITER $$ / CREATE ...
    /// BEGIN x; END$$ / DELIMITER ;, the inner ; does not split the statement, the body ends at $$,
    /// and the final line restores ; as the delimiter.
    /// </summary>
    public static List<string> Split(string script)
    {
        var statements = new List<string>();
        if (string.IsNullOrEmpty(script)) return statements;
        string delimiter = ";";
        var buffer = new StringBuilder();
        int i = 0;
        char quote = '\0';
        while (i < script.Length)
        {
            // DELIMITER is recognised only at the start of a statement and outside quotes, after
            // leading whitespace has been skipped.
            if (quote == '\0' && buffer.Length == 0)
            {
                i = SkipWhitespace(script, i);
                if (i >= script.Length) break;
                if (MatchesWord(script, i, "DELIMITER"))
                {
                    i += "DELIMITER".Length;
                    i = SkipWhitespace(script, i);
                    int end = i;
                    while (end < script.Length && !char.IsWhiteSpace(script[end])) end++;
                    // The new delimiter is the next run of non-whitespace characters; a DELIMITER
                    // with nothing after it falls back to ;.
                    delimiter = script.Substring(i, Math.Max(0, end - i));
                    i = end;
                    if (delimiter.Length == 0) delimiter = ";";
                    continue;
                }
            }
            // Delimiters count only outside quotes, so the ; in 'a;b' stays part of the statement.
            if (quote == '\0' && StartsWith(script, i, delimiter))
            {
                string text = buffer.ToString().Trim();
                if (text.Length > 0) statements.Add(text);
                buffer.Clear();
                i += delimiter.Length;
                continue;
            }
            // A line comment is dropped up to the newline; the newline itself is handled on the
            // next pass as ordinary text or leading whitespace.
            if (quote == '\0' && (StartsWith(script, i, "--") || script[i] == '#'))
            {
                while (i < script.Length && script[i] != '\n') i++;
                continue;
            }
            // A block comment is dropped; an unclosed one consumes the rest of the script, because
            // i is clamped to the script length.
            if (quote == '\0' && StartsWith(script, i, "/*"))
            {
                i += 2;
                while (i + 1 < script.Length && !(script[i] == '*' && script[i + 1] == '/')) i++;
                i = Math.Min(script.Length, i + 2);
                continue;
            }
            char c = script[i];
            buffer.Append(c);
            // Opening a quote stores its character. Inside it, a backslash copies the next
            // character verbatim and a doubled quote stays inside the string, so 'it''s' does not
            // end early.
            if (quote == '\0' && (c == '\'' || c == '"' || c == '`')) quote = c;
            else if (quote != '\0')
            {
                if (c == '\\' && i + 1 < script.Length)
                {
                    i++;
                    buffer.Append(script[i]);
                }
                else if (c == quote)
                {
                    if (i + 1 < script.Length && script[i + 1] == quote)
                    {
                        i++;
                        buffer.Append(script[i]);
                    }
                    else quote = '\0';
                }
            }
            i++;
        }
        // Text after the last delimiter still counts as a statement, so a script without a final
        // delimiter does not lose its last statement.
        string rest = buffer.ToString().Trim();
        if (rest.Length > 0) statements.Add(rest);
        return statements;
    }

    /// <summary>
    /// Writes 0x followed by two lowercase hex digits per byte; for example, the bytes 0A FF give
    /// 0x0aff.
    /// </summary>
    private static string Hex(byte[] bytes)
    {
        var sb = new StringBuilder(2 + bytes.Length * 2);
        sb.Append("0x");
        foreach (byte value in bytes) sb.Append(value.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
        return sb.ToString();
    }

    /// <summary>
    /// Formats a TIME value. One day, two hours, three minutes and 4.5 seconds gives
    /// 26:03:04.500000, and minus 90 minutes gives -01:30:00.000000.
    /// </summary>
    private static string FormatTime(TimeSpan span)
    {
        bool negative = span < TimeSpan.Zero;
        if (negative) span = span.Negate();
        // TotalHours is used instead of Hours, so whole days fold into the hour field.
        int hours = (int)span.TotalHours;
        // The fraction comes from milliseconds times 1000, so only millisecond precision reaches
        // the six digits.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}:{3:00}.{4:000000}",
            negative ? "-" : string.Empty, hours, span.Minutes, span.Seconds, span.Milliseconds * 1000);
    }

    private static int SkipDefinerAccount(string text, int index)
    {
        index = SkipWhitespace(text, index);
        index = SkipAccountPart(text, index);
        index = SkipWhitespace(text, index);
        if (index < text.Length && text[index] == '@')
        {
            index++;
            index = SkipWhitespace(text, index);
            index = SkipAccountPart(text, index);
        }
        return index;
    }

    /// <summary>
    /// A quoted part ends at its matching quote, with a doubled quote counting as part of the name,
    /// and an unclosed one runs to the end. A bare part stops at whitespace or @, so root@localhost
    /// splits into two parts.
    /// </summary>
    private static int SkipAccountPart(string text, int index)
    {
        if (index >= text.Length) return index;
        char quote = text[index];
        if (quote == '\'' || quote == '"' || quote == '`')
        {
            index++;
            while (index < text.Length)
            {
                if (text[index] == quote)
                {
                    if (index + 1 < text.Length && text[index + 1] == quote) index += 2;
                    else return index + 1;
                }
                else index++;
            }
            return index;
        }
        while (index < text.Length && !char.IsWhiteSpace(text[index]) && text[index] != '@') index++;
        return index;
    }

    private static int SkipWhitespace(string text, int index)
    {
        while (index < text.Length && char.IsWhiteSpace(text[index])) index++;
        return index;
    }

    private static bool StartsWith(string text, int index, string value)
        => index + value.Length <= text.Length && string.Compare(text, index, value, 0, value.Length, StringComparison.Ordinal) == 0;

    /// <summary>
    /// Matches the word in any letter case and only when it is not touching a letter, digit or
    /// underscore on either side; for example, xDEFINER and DEFINER_1 are rejected.
    /// </summary>
    private static bool MatchesWord(string text, int index, string word)
    {
        if (!StartsWith(text, index, word) && !StartsWithIgnore(text, index, word)) return false;
        int end = index + word.Length;
        if (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_')) return false;
        return index == 0 || (!char.IsLetterOrDigit(text[index - 1]) && text[index - 1] != '_');
    }

    private static bool StartsWithIgnore(string text, int index, string value)
        => index + value.Length <= text.Length && string.Compare(text, index, value, 0, value.Length, StringComparison.OrdinalIgnoreCase) == 0;
}

public sealed class SshWebsiteFiles : IWebsiteFiles, IDisposable
{
    /// <summary>
    /// Null until Connect succeeds, and set back to null by DisposeClient; every transfer method
    /// reads it.
    /// </summary>
    private Renci.SshNet.SftpClient? _client;

    /// <summary>
    /// Reports the outcome as ok, password or unreachable instead of throwing.
    /// </summary>
    public WebsiteConnectResult Connect(WebsiteSftpLogin login)
    {
        // Any earlier connection is closed first, so a failed Connect leaves the instance
        // disconnected.
        DisposeClient();
        if (login is null) return new WebsiteConnectResult { Code = "unreachable" };
        try
        {
            var methods = BuildMethods(login);
            // With neither a usable key file nor a password there is nothing to sign in with, and
            // this is reported as a password problem.
            if (methods.Length == 0) return new WebsiteConnectResult { Code = "password" };
            var info = new Renci.SshNet.ConnectionInfo(login.Host.Trim(), login.Port, login.User.Trim(), methods)
            {
                Timeout = TimeSpan.FromSeconds(25),
            };
            var client = new Renci.SshNet.SftpClient(info) { OperationTimeout = TimeSpan.FromMinutes(3) };
            client.HostKeyReceived += (_, eventArgs) => eventArgs.CanTrust = true;
            client.Connect();
            _client = client;
            return new WebsiteConnectResult { Ok = true, Code = "ok" };
        }
        catch (Renci.SshNet.Common.SshAuthenticationException)
        {
            SimpleFileLogger.LogWarning("Website copy: the SFTP sign-in was not accepted.");
            return new WebsiteConnectResult { Code = "password" };
        }
        catch (Renci.SshNet.Common.SshException ssh) when (login.KeyPath.Trim().Length > 0 && ssh.Message.Contains("pass", StringComparison.OrdinalIgnoreCase))
        {
            SimpleFileLogger.LogWarning("Website copy: the SFTP key was not accepted.");
            return new WebsiteConnectResult { Code = "password" };
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Website copy: the SFTP server did not answer. " + ex.GetType().Name);
            return new WebsiteConnectResult { Code = "unreachable" };
        }
    }

    /// <summary>
    /// Returns bare entry names without . and ..; when there is no connection or the read fails,
    /// the list is empty or partly filled.
    /// </summary>
    public IReadOnlyList<string> List(string remoteDirectory)
    {
        var results = new List<string>();
        var client = _client;
        if (client is null || !client.IsConnected) return results;
        try
        {
            foreach (var item in client.ListDirectory(Folder(remoteDirectory)))
            {
                if (item.Name != "." && item.Name != "..") results.Add(item.Name);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Website copy: a folder on the server could not be read. " + ex.GetType().Name);
        }
        return results;
    }

    /// <summary>
    /// The local folder is created first, and the remote walk then fills it with the same relative
    /// layout.
    /// </summary>
    public void DownloadTree(string remoteRoot, string localDirectory, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(localDirectory);
        DownloadInto(Folder(remoteRoot), localDirectory, string.Empty, cancellationToken);
    }

    public void UploadTree(string localDirectory, string remoteRoot, CancellationToken cancellationToken)
    {
        // A test run blocks every upload and logs it instead.
        if (TestRun.IsActive)
        {
            SimpleFileLogger.LogInfo(Strings.Get("TestRun_UploadBlocked"));
            return;
        }
        if (!Directory.Exists(localDirectory)) return;
        var root = Folder(remoteRoot);
        EnsureDirectory(root);
        foreach (var file in Directory.EnumerateFiles(localDirectory, "*", SearchOption.AllDirectories))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Relative paths use / on the server whatever the local separator is.
            var relative = Path.GetRelativePath(localDirectory, file).Replace('\\', '/');
            // Paths that WebsiteZip.Skip rejects, and any path ending in wp-config.php, are not
            // uploaded.
            if (WebsiteZip.Skip(relative) || relative.EndsWith("wp-config.php", StringComparison.OrdinalIgnoreCase)) continue;
            var destination = Combine(root, relative);
            var parent = Parent(destination);
            // Parent folders are created before each upload, and existing remote files are
            // overwritten.
            if (parent.Length > 0) EnsureDirectory(parent);
            using var stream = File.OpenRead(file);
            Client().UploadFile(stream, destination, canOverride: true);
        }
    }

    /// <summary>
    /// Null bytes upload an empty file, and an existing remote file is replaced.
    /// </summary>
    public void UploadBytes(string remotePath, byte[] bytes)
    {
        if (TestRun.IsActive)
        {
            SimpleFileLogger.LogInfo(Strings.Get("TestRun_UploadBlocked"));
            return;
        }
        using MemoryStream stream = new(bytes ?? Array.Empty<byte>());
        Client().UploadFile(stream, remotePath, canOverride: true);
    }

    /// <summary>
    /// Reads the whole remote file into memory; this throws when not connected.
    /// </summary>
    public byte[] DownloadBytes(string remotePath)
    {
        using MemoryStream stream = new();
        Client().DownloadFile(remotePath, stream);
        return stream.ToArray();
    }

    /// <summary>
    /// A best-effort delete: a missing file is ignored, and any other error is logged rather than
    /// thrown.
    /// </summary>
    public void Delete(string remotePath)
    {
        var client = _client;
        if (client is null || !client.IsConnected || remotePath.Length == 0) return;
        try
        {
            if (client.Exists(remotePath)) client.DeleteFile(remotePath);
        }
        catch (Renci.SshNet.Common.SftpPathNotFoundException) { }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("Website copy: a one-time file could not be deleted. " + ex.GetType().Name);
        }
    }

    public void Dispose() => DisposeClient();

    /// <summary>
    /// Walks the remote tree depth first, carrying the path relative to the root with / separators
    /// and converting it to local separators only when writing.
    /// </summary>
    private void DownloadInto(string remoteDirectory, string localDirectory, string relative, CancellationToken cancellationToken)
    {
        foreach (var item in Client().ListDirectory(remoteDirectory))
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (item.Name == "." || item.Name == "..") continue;
            // Symbolic links are skipped, so a link pointing back up the tree cannot make the
            // recursion run forever.
            if (item.IsSymbolicLink) continue;
            var current = relative.Length == 0 ? item.Name : relative + "/" + item.Name;
            if (WebsiteZip.Skip(current)) continue;
            if (item.IsDirectory)
            {
                var folder = Path.Combine(localDirectory, current.Replace('/', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(folder);
                DownloadInto(item.FullName, localDirectory, current, cancellationToken);
            }
            else
            {
                var file = Path.Combine(localDirectory, current.Replace('/', Path.DirectorySeparatorChar));
                var folder = Path.GetDirectoryName(file);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                using var stream = File.Create(file);
                Client().DownloadFile(item.FullName, stream);
            }
        }
    }

    /// <summary>
    /// Creates missing folders from the top down; for a/b/c with only a present, it creates a/b and
    /// then a/b/c.
    /// </summary>
    private void EnsureDirectory(string remote)
    {
        var client = Client();
        if (remote.Length == 0 || remote == "." || client.Exists(remote)) return;
        var parent = Parent(remote);
        if (parent.Length > 0 && parent != remote) EnsureDirectory(parent);
        try { client.CreateDirectory(remote); }
        catch (Renci.SshNet.Common.SshException) { if (!client.Exists(remote)) throw; }
    }

    /// <summary>
    /// Throws InvalidOperationException when no open connection exists, so callers fail loudly
    /// rather than doing nothing.
    /// </summary>
    private Renci.SshNet.SftpClient Client()
    {
        if (_client is null || !_client.IsConnected) throw new InvalidOperationException("SFTP is not connected.");
        return _client;
    }

    /// <summary>
    /// Offers the key first and then the password. When a key file is used, a non-empty password
    /// also unlocks the key, and it is still added as its own method.
    /// </summary>
    private static Renci.SshNet.AuthenticationMethod[] BuildMethods(WebsiteSftpLogin login)
    {
        var methods = new List<Renci.SshNet.AuthenticationMethod>();
        var keyPath = login.KeyPath.Trim();
        if (keyPath.Length > 0 && File.Exists(keyPath))
        {
            var key = login.Password.Length > 0 ? new Renci.SshNet.PrivateKeyFile(keyPath, login.Password) : new Renci.SshNet.PrivateKeyFile(keyPath);
            methods.Add(new Renci.SshNet.PrivateKeyAuthenticationMethod(login.User.Trim(), key));
        }
        else if (keyPath.Length > 0) SimpleFileLogger.LogWarning("Website copy: the SSH key file was not found, so the password will be used.");
        if (login.Password.Length > 0) methods.Add(new Renci.SshNet.PasswordAuthenticationMethod(login.User.Trim(), login.Password));
        return methods.ToArray();
    }

    /// <summary>
    /// Null or blank becomes ., the session's starting folder, and backslashes become /.
    /// </summary>
    private static string Folder(string remoteDirectory)
    {
        var clean = (remoteDirectory ?? string.Empty).Trim().Replace('\\', '/');
        return clean.Length == 0 ? "." : clean;
    }

    /// <summary>
    /// Combine("www/", "/img/a.png") gives www/img/a.png, and a root of . gives img/a.png alone.
    /// </summary>
    private static string Combine(string root, string relative)
    {
        var clean = relative.Replace('\\', '/').TrimStart('/');
        if (root.Length == 0 || root == ".") return clean;
        return root.TrimEnd('/') + "/" + clean;
    }

    /// <summary>
    /// Parent("a/b/c") is a/b, while a path with no / or only a leading one, such as /a, has an
    /// empty parent, which stops EnsureDirectory's climb.
    /// </summary>
    private static string Parent(string path)
    {
        var index = path.LastIndexOf('/');
        return index <= 0 ? string.Empty : path[..index];
    }

    /// <summary>
    /// Errors while closing are logged, and the field is cleared either way, so a later Connect
    /// starts fresh.
    /// </summary>
    private void DisposeClient()
    {
        try { _client?.Dispose(); }
        catch (Exception ex) { SimpleFileLogger.LogWarning("Website copy: the SFTP connection was not closed cleanly. " + ex.GetType().Name); }
        _client = null;
    }
}


public sealed class BackupTableCount
{
    public string Name { get; set; } = string.Empty;
    public long Rows { get; set; }
}

public sealed class BackupManifest
{
    /// <summary>
    /// Defaults to database unless a manifest sets another kind.
    /// </summary>
    public string Kind { get; set; } = "database";

    public string Church { get; set; } = string.Empty;
    public string CreatedUtc { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public List<BackupTableCount> Tables { get; set; } = new();
    public int RoutineCount { get; set; }
    public int ViewCount { get; set; }
    public int TriggerCount { get; set; }
    public int EventCount { get; set; }
    public string SqlSha256 { get; set; } = string.Empty;
    public bool SchemaIncomplete { get; set; }
}

public sealed class SwbakRead : IDisposable
{
    private readonly string _gzipPath;

    public BackupManifest Manifest { get; }

    public Stream Sql { get; }

    public byte[] Settings { get; }

    /// <summary>
    /// Null settings become an empty array, so Settings is never null.
    /// </summary>
    internal SwbakRead(BackupManifest manifest, Stream sql, string gzipPath, byte[] settings)
    {
        Manifest = manifest;
        Sql = sql;
        _gzipPath = gzipPath;
        Settings = settings ?? Array.Empty<byte>();
    }

    /// <summary>
    /// Closes the SQL stream first and then deletes the file at the gzip path; a failed delete is
    /// ignored.
    /// </summary>
    public void Dispose()
    {
        Sql.Dispose();
        try { if (File.Exists(_gzipPath)) File.Delete(_gzipPath); }
        catch (Exception) { }
    }
}
