/*
 * Keeps the hosted side of service package sharing in one SQLite file plus a directory of blobs.
 * Each church gets a package key, stored wrapped under a key derived from the master key. A
 * Presentation PC pairs through a short-lived code that a staff member approves, and it then
 * collects a bearer token and the church key by polling. Packages arrive as a staged upload
 * (BeginUpload, AppendChunk in order, CompleteUpload), are checked and moved into place, and old
 * ones are purged. Each public method does its database work on its own connection under _gate,
 * and the private helpers that take a connection expect the caller to hold that lock already.
 */
namespace LorleVel.HostedDb;
public sealed class ServicePackageStore
{
    /// <summary>
    /// Upper bound on a declared package size: 2 × 1024³ = 2,147,483,648 bytes. BeginUpload rejects
    /// anything larger.
    /// </summary>
    public const long MaxBlobBytes = 2L * 1024L * 1024L * 1024L;
    /// <summary>
    /// Every device token starts with this prefix, so ChurchForToken can reject other strings
    /// without a database lookup.
    /// </summary>
    public const string TokenPrefix = "spd_";
    /// <summary>
    /// The only scope that Approve writes for a device and that ChurchForToken accepts.
    /// </summary>
    public const string ReadScope = "packages:read";
    private readonly string _sqlitePath;
    private readonly string _filesDirectory;
    /// <summary>
    /// Never used raw; every use passes it through ServicePackageCrypto.KeyFromMaster first, both
    /// to wrap church keys and to key the pairing code hashes.
    /// </summary>
    private readonly byte[] _masterKey;
    /// <summary>
    /// Serializes all database work in this instance. Monitor locks are re-entrant, so a method
    /// holding it may call another public method that takes it again.
    /// </summary>
    private readonly object _gate = new();

    /// <summary>
    /// Creates the folder for the SQLite file and the blob directory, then creates any missing
    /// tables. Existing data is kept, because each statement uses IF NOT EXISTS.
    /// </summary>
    public ServicePackageStore(string sqlitePath, string filesDirectory, byte[] masterKey)
    {
        _sqlitePath = sqlitePath;
        _filesDirectory = filesDirectory;
        _masterKey = masterKey ?? Array.Empty<byte>();
        // GetDirectoryName returns null for a root path, so the current directory is used as the
        // fallback.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(sqlitePath)) ?? ".");
        Directory.CreateDirectory(filesDirectory);
        lock (_gate)
        {
            using var connection = Open();
            // pairing_codes keeps the plaintext device token only until Poll hands it over and
            // sets delivered. church_package_keys holds one wrapped key and retention setting per
            // church. package_uploads is the staging row whose received column tracks how many
            // bytes are on disk. package_log is the audit trail that Approve also reads for rate
            // limiting.
            Execute(connection, @"CREATE TABLE IF NOT EXISTS service_packages (
    id TEXT PRIMARY KEY,
    church_id TEXT NOT NULL,
    service_date TEXT NOT NULL,
    service_name TEXT NOT NULL,
    service_start_local TEXT NOT NULL,
    created_utc TEXT NOT NULL,
    built_by TEXT NOT NULL,
    sha256 TEXT NOT NULL,
    size INTEGER NOT NULL,
    storage_path TEXT NOT NULL,
    wrapped_key TEXT NOT NULL,
    app_version TEXT NOT NULL,
    pro_method TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS package_devices (
    id TEXT PRIMARY KEY,
    church_id TEXT NOT NULL,
    token_hash TEXT NOT NULL,
    scope TEXT NOT NULL,
    name TEXT NOT NULL,
    created_utc TEXT NOT NULL,
    revoked_utc TEXT,
    approved_by TEXT NOT NULL
);
CREATE TABLE IF NOT EXISTS pairing_codes (
    id TEXT PRIMARY KEY,
    code_hash TEXT NOT NULL,
    created_utc TEXT NOT NULL,
    expires_utc TEXT NOT NULL,
    used_utc TEXT,
    attempts INTEGER NOT NULL,
    device_name TEXT NOT NULL,
    remote_key TEXT NOT NULL,
    church_id TEXT,
    device_id TEXT,
    token TEXT,
    delivered INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS church_package_keys (
    church_id TEXT PRIMARY KEY,
    wrapped_key TEXT NOT NULL,
    keep_days INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS package_uploads (
    id TEXT PRIMARY KEY,
    church_id TEXT NOT NULL,
    service_date TEXT NOT NULL,
    service_name TEXT NOT NULL,
    service_start_local TEXT NOT NULL,
    built_by TEXT NOT NULL,
    sha256 TEXT NOT NULL,
    size INTEGER NOT NULL,
    wrapped_key TEXT NOT NULL,
    app_version TEXT NOT NULL,
    pro_method TEXT NOT NULL,
    path TEXT NOT NULL,
    received INTEGER NOT NULL
);
CREATE TABLE IF NOT EXISTS package_log (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    church_id TEXT,
    action TEXT NOT NULL,
    actor TEXT NOT NULL,
    at_utc TEXT NOT NULL,
    detail TEXT NOT NULL
);");
        }
    }

    /// <summary>
    /// Returns the retention setting in days, or 7 when the church has no key row yet. A stored
    /// value is passed through ClampKeepDays on the way out, so out-of-range rows are still
    /// bounded.
    /// </summary>
    public int KeepDays(string churchId)
    {
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT keep_days FROM church_package_keys WHERE church_id = $id";
            command.Parameters.AddWithValue("$id", churchId);
            var value = command.ExecuteScalar();
            // A missing row makes ExecuteScalar return null, which is why both null and DBNull
            // fall back to the default.
            return value == null || value is DBNull ? 7 : ServicePackagePurgeRules.ClampKeepDays(Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Clamps the requested value first, and the log records the clamped value, not the one
    /// requested.
    /// </summary>
    public void SetKeepDays(string churchId, int days, string actor)
    {
        var value = ServicePackagePurgeRules.ClampKeepDays(days);
        lock (_gate)
        {
            using var connection = Open();
            // Creating the key row first ensures the UPDATE has a row to change. Without it, the
            // setting for a church that has never paired or uploaded would be silently lost.
            EnsureChurchKey(connection, churchId);
            using var command = connection.CreateCommand();
            command.CommandText = "UPDATE church_package_keys SET keep_days = $days WHERE church_id = $id";
            command.Parameters.AddWithValue("$days", value);
            command.Parameters.AddWithValue("$id", churchId);
            command.ExecuteNonQuery();
            Log(connection, churchId, "keep-days", actor, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Issues a pairing code for a PC that is asking to be approved, rate-limited per caller. Only
    /// a keyed hash of the code is stored. The plain code and the pairing id are returned once for
    /// display and later polling.
    /// </summary>
    public PairingStartResult StartPairing(string deviceName, DateTime utcNow, string remoteKey)
    {
        // A blank remote key becomes "local", so every caller without an address shares one
        // rate-limit bucket.
        var remote = string.IsNullOrWhiteSpace(remoteKey) ? "local" : remoteKey.Trim();
        lock (_gate)
        {
            using var connection = Open();
            using var count = connection.CreateCommand();
            // The created_utc strings are fixed-width UTC round-trip text, so comparing them as
            // strings follows time order. This counts codes from this remote in the last hour.
            count.CommandText = "SELECT COUNT(*) FROM pairing_codes WHERE remote_key = $remote AND created_utc >= $since";
            count.Parameters.AddWithValue("$remote", remote);
            count.Parameters.AddWithValue("$since", Iso(utcNow.AddHours(-1)));
            if (PresentationPairingRules.StartBlocked(Convert.ToInt32(count.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture)))
            {
                return new PairingStartResult { Error = "Too many pairing codes were requested. Wait and try again." };
            }
            var code = PresentationPairingRules.NewCode(null);
            var hash = CodeHash(code);
            // Regenerates the code while its hash matches a live code (unused and not yet
            // expired), for at most five checks. This keeps Approve's lookup by hash from landing
            // on another PC's active code.
            for (var attempt = 0; attempt < 5; attempt++)
            {
                using var clash = connection.CreateCommand();
                clash.CommandText = "SELECT COUNT(*) FROM pairing_codes WHERE code_hash = $hash AND used_utc IS NULL AND expires_utc > $now";
                clash.Parameters.AddWithValue("$hash", hash);
                clash.Parameters.AddWithValue("$now", Iso(utcNow));
                if (Convert.ToInt32(clash.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    break;
                }
                code = PresentationPairingRules.NewCode(null);
                hash = CodeHash(code);
            }
            var id = Guid.NewGuid().ToString("N");
            using var command = connection.CreateCommand();
            command.CommandText = @"INSERT INTO pairing_codes (id, code_hash, created_utc, expires_utc, attempts, device_name, remote_key, delivered)
VALUES ($id, $hash, $created, $expires, 0, $name, $remote, 0)";
            command.Parameters.AddWithValue("$id", id);
            command.Parameters.AddWithValue("$hash", hash);
            command.Parameters.AddWithValue("$created", Iso(utcNow));
            command.Parameters.AddWithValue("$expires", Iso(utcNow.Add(PresentationPairingRules.Lifetime)));
            // Device names are trimmed and cut to 80 characters. For example, "  Stage Left PC  "
            // is stored as "Stage Left PC".
            command.Parameters.AddWithValue("$name", Trim(deviceName, 80));
            command.Parameters.AddWithValue("$remote", remote);
            command.ExecuteNonQuery();
            // Pairing starts before any church is known, so the log row gets an empty church id
            // and the device name as actor.
            Log(connection, string.Empty, "pairing-start", Trim(deviceName, 80), id);
            return new PairingStartResult { Ok = true, PairingId = id, Code = code, ExpiresUtc = utcNow.Add(PresentationPairingRules.Lifetime) };
        }
    }

    /// <summary>
    /// Binds a pending pairing code to a church. It creates a device row with a new token and makes
    /// sure the church has a key. The token waits on the pairing row for Poll to deliver.
    /// </summary>
    public PairingApproveResult Approve(string churchId, string code, string approverName, bool isAdmin, string roleName, DateTime utcNow)
    {
        if (!PresentationPairingRules.CanApprove(isAdmin, roleName))
        {
            return new PairingApproveResult { Error = "An administrator, a staff member, or a pastor has to approve this computer." };
        }
        // Keeps only the digits, so "123 456" and "123-456" both become "123456". A null code
        // becomes empty and fails the length check.
        var digits = new string((code ?? string.Empty).Where(char.IsDigit).ToArray());
        if (digits.Length != 6)
        {
            return new PairingApproveResult { Error = "Type the 6-digit code from the Presentation PC." };
        }
        lock (_gate)
        {
            using var connection = Open();
            using var burst = connection.CreateCommand();
            // Counts unknown-code misses logged for this church in the last 10 minutes. With 20 or
            // more, further tries are refused before any lookup.
            burst.CommandText = "SELECT COUNT(*) FROM package_log WHERE action = 'approve-miss' AND church_id = $church AND at_utc >= $since";
            burst.Parameters.AddWithValue("$church", churchId);
            burst.Parameters.AddWithValue("$since", Iso(utcNow.AddMinutes(-10)));
            if (Convert.ToInt32(burst.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture) >= 20)
            {
                return new PairingApproveResult { Error = "Too many codes were tried. Wait and try again." };
            }
            using var find = connection.CreateCommand();
            // Codes can repeat over time, so the newest row with this hash is the one judged.
            find.CommandText = @"SELECT id, created_utc, expires_utc, used_utc, attempts, device_name
FROM pairing_codes WHERE code_hash = $hash
ORDER BY created_utc DESC LIMIT 1";
            find.Parameters.AddWithValue("$hash", CodeHash(digits));
            using var found = find.ExecuteReader();
            if (!found.Read())
            {
                // The reader has to be closed before Log runs a new command on the same
                // connection.
                found.Close();
                // Only unknown codes count toward the burst limit. Known but expired codes bump
                // their own attempts counter instead.
                Log(connection, churchId, "approve-miss", Trim(approverName, 80), "unknown");
                return new PairingApproveResult { Error = "That code was not found." };
            }
            var pairingId = found.GetString(0);
            var created = ParseIso(found.GetString(1));
            var expires = ParseIso(found.GetString(2));
            var used = !found.IsDBNull(3);
            var attempts = found.GetInt32(4);
            var deviceName = found.GetString(5);
            found.Close();
            if (used)
            {
                return new PairingApproveResult { Error = "That code was already used." };
            }
            // A code is refused when it has had five or more attempts, is expired by the pairing
            // rules measured from its creation, or is past its stored expiry.
            if (attempts >= 5 || PresentationPairingRules.Expired(created, utcNow) || utcNow > expires)
            {
                BumpAttempt(connection, pairingId);
                return new PairingApproveResult { Error = "That code has expired. Ask the Presentation PC for a new one." };
            }
            var deviceId = Guid.NewGuid().ToString("N");
            // The token is "spd_" plus 64 lowercase hex characters, from 32 random bytes. Only its
            // hash is kept in package_devices.
            var token = TokenPrefix + Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
            using (var deviceCommand = connection.CreateCommand())
            {
                deviceCommand.CommandText = @"INSERT INTO package_devices (id, church_id, token_hash, scope, name, created_utc, approved_by)
VALUES ($id, $church, $hash, $scope, $name, $created, $by)";
                deviceCommand.Parameters.AddWithValue("$id", deviceId);
                deviceCommand.Parameters.AddWithValue("$church", churchId);
                deviceCommand.Parameters.AddWithValue("$hash", ServicePackageCrypto.HashToken(token));
                deviceCommand.Parameters.AddWithValue("$scope", ReadScope);
                deviceCommand.Parameters.AddWithValue("$name", deviceName);
                deviceCommand.Parameters.AddWithValue("$created", Iso(utcNow));
                deviceCommand.Parameters.AddWithValue("$by", Trim(approverName, 80));
                deviceCommand.ExecuteNonQuery();
            }
            // The key must exist before Poll reads it to send to the device.
            EnsureChurchKey(connection, churchId);
            using var mark = connection.CreateCommand();
            // Setting used_utc stops the code from being approved again. The plaintext token stays
            // here until Poll delivers it.
            mark.CommandText = @"UPDATE pairing_codes
SET used_utc = $now, church_id = $church, device_id = $device, token = $token
WHERE id = $id";
            mark.Parameters.AddWithValue("$now", Iso(utcNow));
            mark.Parameters.AddWithValue("$church", churchId);
            mark.Parameters.AddWithValue("$device", deviceId);
            mark.Parameters.AddWithValue("$token", token);
            mark.Parameters.AddWithValue("$id", pairingId);
            mark.ExecuteNonQuery();
            Log(connection, churchId, "pairing-approve", Trim(approverName, 80), deviceId);
            return new PairingApproveResult { Ok = true, DeviceId = deviceId };
        }
    }

    /// <summary>
    /// Called by the pairing PC with the id from StartPairing. The first poll after approval
    /// returns the token, device id and unwrapped church key, and clears the token. Any later poll
    /// reports Expired.
    /// </summary>
    public PairingPollResult Poll(string pairingId, DateTime utcNow)
    {
        if (string.IsNullOrWhiteSpace(pairingId))
        {
            // An empty id or an unknown id gets the same Expired answer, with nothing to tell them
            // apart.
            return new PairingPollResult { Expired = true };
        }
        lock (_gate)
        {
            using var connection = Open();
            using var find = connection.CreateCommand();
            find.CommandText = "SELECT expires_utc, used_utc, church_id, token, delivered, device_id FROM pairing_codes WHERE id = $id";
            find.Parameters.AddWithValue("$id", pairingId.Trim());
            using var row = find.ExecuteReader();
            if (!row.Read())
            {
                return new PairingPollResult { Expired = true };
            }
            var expires = ParseIso(row.GetString(0));
            var used = !row.IsDBNull(1);
            var church = row.IsDBNull(2) ? string.Empty : row.GetString(2);
            var token = row.IsDBNull(3) ? string.Empty : row.GetString(3);
            var delivered = row.GetInt32(4);
            var deviceId = row.IsDBNull(5) ? string.Empty : row.GetString(5);
            row.Close();
            if (!used)
            {
                // Still waiting: Expired is true only once the stored expiry time has passed.
                return new PairingPollResult { Expired = utcNow > expires };
            }
            // Already delivered, or no token stored, so there is nothing more to hand out.
            if (delivered != 0 || token.Length == 0)
            {
                return new PairingPollResult { Expired = true };
            }
            // The key is read before the token is cleared. If unwrapping throws, the row stays
            // undelivered and the next poll can try again.
            var key = ReadChurchKey(connection, church);
            using var wipe = connection.CreateCommand();
            wipe.CommandText = "UPDATE pairing_codes SET token = NULL, delivered = 1 WHERE id = $id";
            wipe.Parameters.AddWithValue("$id", pairingId.Trim());
            wipe.ExecuteNonQuery();
            Log(connection, church, "pairing-deliver", "device", pairingId.Trim());
            return new PairingPollResult { Ready = true, Token = token, ChurchKey = key, DeviceId = deviceId };
        }
    }

    /// <summary>
    /// Lists all devices for the church, newest first, including revoked ones; RevokedUtc is set
    /// only for those.
    /// </summary>
    public IReadOnlyList<PresentationDeviceRow> Devices(string churchId)
    {
        var result = new List<PresentationDeviceRow>();
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"SELECT id, name, created_utc, approved_by, revoked_utc
FROM package_devices WHERE church_id = $id ORDER BY created_utc DESC";
            command.Parameters.AddWithValue("$id", churchId);
            using var rows = command.ExecuteReader();
            while (rows.Read())
            {
                result.Add(new PresentationDeviceRow
                {
                    Id = rows.GetString(0),
                    Name = rows.GetString(1),
                    CreatedUtc = ParseIso(rows.GetString(2)),
                    ApprovedBy = rows.GetString(3),
                    RevokedUtc = rows.IsDBNull(4) ? null : ParseIso(rows.GetString(4))
                });
            }
        }
        return result;
    }

    /// <summary>
    /// Marks one of this church's devices as revoked, so ChurchForToken stops accepting its token.
    /// Returns false when the caller lacks the role, or when the device does not exist, belongs to
    /// another church or is already revoked. Only an actual change is logged.
    /// </summary>
    public bool Revoke(string churchId, string deviceId, string actor, bool isAdmin, string roleName, DateTime utcNow)
    {
        if (!PresentationPairingRules.CanApprove(isAdmin, roleName))
        {
            return false;
        }
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"UPDATE package_devices SET revoked_utc = $now
WHERE id = $id AND church_id = $church AND revoked_utc IS NULL";
            command.Parameters.AddWithValue("$now", Iso(utcNow));
            command.Parameters.AddWithValue("$id", deviceId);
            command.Parameters.AddWithValue("$church", churchId);
            var changed = command.ExecuteNonQuery();
            if (changed > 0)
            {
                Log(connection, churchId, "revoke", actor, deviceId);
            }
            return changed > 0;
        }
    }

    /// <summary>
    /// Returns the church's unwrapped key, creating a new one on first use.
    /// </summary>
    public byte[] ChurchKey(string churchId)
    {
        lock (_gate)
        {
            using var connection = Open();
            EnsureChurchKey(connection, churchId);
            return ReadChurchKey(connection, churchId);
        }
    }

    /// <summary>
    /// Starts a staged upload and returns its id, or an empty string when the size is not in
    /// 1..MaxBlobBytes or no wrapped key is given. The empty staging file is created before the row
    /// is inserted, so AppendChunk always has a file to append to.
    /// </summary>
    public string BeginUpload(string churchId, ServicePackageSummary summary, byte[] wrappedKey)
    {
        if (summary.Size <= 0 || summary.Size > MaxBlobBytes || wrappedKey == null || wrappedKey.Length == 0)
        {
            return string.Empty;
        }
        var uploadId = Guid.NewGuid().ToString("N");
        var path = UploadPath(churchId, uploadId);
        Directory.CreateDirectory(Path.GetDirectoryName(path) ?? _filesDirectory);
        // Creates or truncates the staging file to zero bytes, matching received = 0 in the new
        // row.
        File.WriteAllBytes(path, Array.Empty<byte>());
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"INSERT INTO package_uploads (
    id, church_id, service_date, service_name, service_start_local, built_by, sha256, size,
    wrapped_key, app_version, pro_method, path, received)
VALUES (
    $id, $church, $date, $name, $start, $by, $sha, $size, $wrap, $version, $method, $path, 0)";
            command.Parameters.AddWithValue("$id", uploadId);
            command.Parameters.AddWithValue("$church", churchId);
            command.Parameters.AddWithValue("$date", summary.ServiceDate);
            command.Parameters.AddWithValue("$name", summary.ServiceName);
            command.Parameters.AddWithValue("$start", summary.ServiceStartLocal);
            command.Parameters.AddWithValue("$by", summary.BuiltBy);
            command.Parameters.AddWithValue("$sha", summary.Sha256);
            command.Parameters.AddWithValue("$size", summary.Size);
            command.Parameters.AddWithValue("$wrap", Convert.ToBase64String(wrappedKey));
            command.Parameters.AddWithValue("$version", summary.AppVersion);
            // The method name is stored in canonical form, so later reads see one spelling.
            command.Parameters.AddWithValue("$method", PresentationProMethod.Canonical(summary.ProMethod));
            command.Parameters.AddWithValue("$path", path);
            command.ExecuteNonQuery();
        }
        return uploadId;
    }

    /// <summary>
    /// Appends one chunk of the upload. Chunks must arrive in order, with offset equal to the bytes
    /// received so far. A repeat of the most recent chunk is answered true without writing, so a
    /// client that retries after a lost reply does not double-write.
    /// </summary>
    public bool AppendChunk(string churchId, string uploadId, long offset, byte[] chunk)
    {
        if (chunk == null)
        {
            return false;
        }
        lock (_gate)
        {
            using var connection = Open();
            using var find = connection.CreateCommand();
            find.CommandText = "SELECT path, received, size FROM package_uploads WHERE id = $id AND church_id = $church";
            find.Parameters.AddWithValue("$id", uploadId);
            find.Parameters.AddWithValue("$church", churchId);
            using var row = find.ExecuteReader();
            if (!row.Read())
            {
                return false;
            }
            var path = row.GetString(0);
            var received = row.GetInt64(1);
            var size = row.GetInt64(2);
            row.Close();
            // Example: size 10, received 7 after a 3-byte chunk at offset 4. Resending that chunk
            // gives 4 == 7 - 3, so it succeeds with no write. Only offset and length are compared,
            // not the bytes.
            if (offset == received - chunk.Length && offset >= 0)
            {
                return true;
            }
            // Rejects gaps, overlaps and overruns. With size 10 and received 7, a 4-byte chunk at
            // offset 7 would reach 11 and is refused.
            if (offset != received || received + chunk.Length > size)
            {
                return false;
            }
            // The file is written before the counter is updated. If the write throws, received
            // stays at its old value.
            using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.None))
            {
                stream.Write(chunk);
            }
            using var update = connection.CreateCommand();
            update.CommandText = "UPDATE package_uploads SET received = $received WHERE id = $id";
            update.Parameters.AddWithValue("$received", received + chunk.Length);
            update.Parameters.AddWithValue("$id", uploadId);
            update.ExecuteNonQuery();
            return true;
        }
    }

    /// <summary>
    /// Returns the bytes stored so far, or -1 when no upload with this id exists for the church, so
    /// a client can tell where to resume.
    /// </summary>
    public long ReceivedBytes(string churchId, string uploadId)
    {
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT received FROM package_uploads WHERE id = $id AND church_id = $church";
            command.Parameters.AddWithValue("$id", uploadId);
            command.Parameters.AddWithValue("$church", churchId);
            var value = command.ExecuteScalar();
            return value == null || value is DBNull ? -1 : Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Finalizes a fully received upload. The staging file is checked against the declared SHA-256,
    /// and the package's wrapped key must unwrap with the church key. The file is then moved under
    /// a new package id, the package row is inserted, the staging row deleted, and a purge runs.
    /// Returns the package id, or an empty string with a message in error.
    /// </summary>
    public string CompleteUpload(string churchId, string uploadId, string actor, DateTime utcNow, out string error)
    {
        error = string.Empty;
        lock (_gate)
        {
            using var connection = Open();
            using var find = connection.CreateCommand();
            find.CommandText = @"SELECT service_date, service_name, service_start_local, built_by, sha256, size, wrapped_key,
       app_version, pro_method, path, received
FROM package_uploads WHERE id = $id AND church_id = $church";
            find.Parameters.AddWithValue("$id", uploadId);
            find.Parameters.AddWithValue("$church", churchId);
            using var row = find.ExecuteReader();
            if (!row.Read())
            {
                error = "The upload was not found.";
                return string.Empty;
            }
            var serviceDate = row.GetString(0);
            var serviceName = row.GetString(1);
            var serviceStart = row.GetString(2);
            var builtBy = row.GetString(3);
            var sha = row.GetString(4);
            var size = row.GetInt64(5);
            var wrapped = Convert.FromBase64String(row.GetString(6));
            var version = row.GetString(7);
            var method = row.GetString(8);
            var path = row.GetString(9);
            var received = row.GetInt64(10);
            row.Close();
            if (received != size)
            {
                error = "The upload is not finished.";
                return string.Empty;
            }
            // The whole blob is read into memory for hashing, up to MaxBlobBytes.
            var bytes = File.ReadAllBytes(path);
            // The hex digests are compared case-insensitively, so upper- or lowercase client
            // fingerprints both match.
            if (!string.Equals(ServicePackageCrypto.Sha256Hex(bytes), sha, StringComparison.OrdinalIgnoreCase))
            {
                error = "The package fingerprint does not match.";
                return string.Empty;
            }
            // ReadChurchKey creates a key if none exists yet. A package wrapped under any other
            // key then fails the unwrap below.
            var key = ReadChurchKey(connection, churchId);
            try
            {
                // The unwrap only proves that the wrapped key opens with this church's key. The
                // plaintext package key is zeroed at once and never stored.
                System.Security.Cryptography.CryptographicOperations.ZeroMemory(ServicePackageCrypto.UnwrapKey(wrapped, key));
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                error = "The package key does not match this church.";
                return string.Empty;
            }
            var id = Guid.NewGuid().ToString("N");
            // The stored file is named by the new package id, not the upload id, in the same
            // per-church folder as the staging file.
            var stored = Path.Combine(_filesDirectory, Safe(churchId), id + ".bin");
            Directory.CreateDirectory(Path.GetDirectoryName(stored) ?? _filesDirectory);
            // The move happens before the row insert. If the insert then fails, the staging row
            // still points at a path that no longer exists.
            File.Move(path, stored, overwrite: true);
            using (var insert = connection.CreateCommand())
            {
                insert.CommandText = @"INSERT INTO service_packages (
    id, church_id, service_date, service_name, service_start_local, created_utc, built_by,
    sha256, size, storage_path, wrapped_key, app_version, pro_method)
VALUES (
    $id, $church, $date, $name, $start, $created, $by, $sha, $size, $path, $wrap, $version, $method)";
                insert.Parameters.AddWithValue("$id", id);
                insert.Parameters.AddWithValue("$church", churchId);
                insert.Parameters.AddWithValue("$date", serviceDate);
                insert.Parameters.AddWithValue("$name", serviceName);
                insert.Parameters.AddWithValue("$start", serviceStart);
                insert.Parameters.AddWithValue("$created", Iso(utcNow));
                insert.Parameters.AddWithValue("$by", builtBy);
                insert.Parameters.AddWithValue("$sha", sha);
                insert.Parameters.AddWithValue("$size", size);
                insert.Parameters.AddWithValue("$path", stored);
                insert.Parameters.AddWithValue("$wrap", Convert.ToBase64String(wrapped));
                insert.Parameters.AddWithValue("$version", version);
                insert.Parameters.AddWithValue("$method", method);
                insert.ExecuteNonQuery();
            }
            using (var drop = connection.CreateCommand())
            {
                drop.CommandText = "DELETE FROM package_uploads WHERE id = $id";
                drop.Parameters.AddWithValue("$id", uploadId);
                drop.ExecuteNonQuery();
            }
            Log(connection, churchId, "upload", actor, id + " " + serviceDate + " " + serviceName);
            // Retention runs after each successful upload, so a church's old packages are trimmed
            // without waiting for PurgeAll.
            PurgeChurch(connection, churchId, DateOnly.FromDateTime(utcNow), actor);
            return id;
        }
    }

    /// <summary>
    /// Resolves the token to its church, then lists that church's packages, newest first. An
    /// unknown, revoked or malformed token gets an empty list, which looks the same as a church
    /// with no packages.
    /// </summary>
    public IReadOnlyList<ServicePackageSummary> ListForDevice(string token)
    {
        var result = new List<ServicePackageSummary>();
        // ChurchForToken takes _gate on its own, so it runs before this method's lock is taken.
        var church = ChurchForToken(token);
        if (church == null)
        {
            return result;
        }
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"SELECT id, service_date, service_name, service_start_local, built_by, created_utc, sha256, size, pro_method, app_version
FROM service_packages WHERE church_id = $church ORDER BY created_utc DESC";
            command.Parameters.AddWithValue("$church", church);
            using var rows = command.ExecuteReader();
            while (rows.Read())
            {
                result.Add(ReadSummary(rows));
            }
        }
        return result;
    }

    /// <summary>
    /// Returns a package's bytes, its wrapped key and its summary, but only when the package
    /// belongs to the token's church. On any failure the out values stay empty arrays and a null
    /// summary.
    /// </summary>
    public bool TryReadForDevice(string token, string packageId, out byte[] blob, out byte[] wrappedKey, out ServicePackageSummary summary)
    {
        blob = Array.Empty<byte>();
        wrappedKey = Array.Empty<byte>();
        summary = null;
        var church = ChurchForToken(token);
        if (church == null || string.IsNullOrWhiteSpace(packageId))
        {
            return false;
        }
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"SELECT id, service_date, service_name, service_start_local, built_by, created_utc, sha256, size, pro_method, app_version, storage_path, wrapped_key
FROM service_packages WHERE id = $id AND church_id = $church";
            command.Parameters.AddWithValue("$id", packageId);
            command.Parameters.AddWithValue("$church", church);
            using var rows = command.ExecuteReader();
            if (!rows.Read())
            {
                return false;
            }
            // ReadSummary reads columns 0–9, and this query adds storage_path and wrapped_key at
            // 10 and 11 for use here.
            summary = ReadSummary(rows);
            var path = rows.GetString(10);
            wrappedKey = Convert.FromBase64String(rows.GetString(11));
            rows.Close();
            if (!File.Exists(path))
            {
                // A row whose file is gone is treated as not found, and the summary already read
                // is reset.
                summary = null;
                return false;
            }
            blob = File.ReadAllBytes(path);
            Log(connection, church, "download", "device", packageId);
            return true;
        }
    }

    /// <summary>
    /// Gives a paired device its church's unwrapped key. Without a valid token it returns an empty
    /// array.
    /// </summary>
    public byte[] ChurchKeyForDevice(string token)
    {
        var church = ChurchForToken(token);
        if (church == null)
        {
            return Array.Empty<byte>();
        }
        lock (_gate)
        {
            using var connection = Open();
            return ReadChurchKey(connection, church);
        }
    }

    public int PurgeChurch(string churchId, DateOnly today, string actor)
    {
        lock (_gate)
        {
            using var connection = Open();
            return PurgeChurch(connection, churchId, today, actor);
        }
    }

    /// <summary>
    /// Collects the churches that have packages under one lock, then purges each under its own
    /// lock, with "nightly" as the logged actor. Returns the total number of packages removed.
    /// </summary>
    public int PurgeAll(DateOnly today)
    {
        var churches = new List<string>();
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT DISTINCT church_id FROM service_packages";
            using var rows = command.ExecuteReader();
            while (rows.Read())
            {
                churches.Add(rows.GetString(0));
            }
        }
        var removed = 0;
        foreach (var churchId in churches)
        {
            removed += PurgeChurch(churchId, today, "nightly");
        }
        return removed;
    }

    /// <summary>
    /// Asks ServicePackagePurgeRules which packages to drop for the church's retention setting and
    /// today's date. For each one, the file is deleted first and then the row. If the file cannot
    /// be deleted, the row is kept, so the package is still listed and gets picked again on the
    /// next purge.
    /// </summary>
    private int PurgeChurch(Microsoft.Data.Sqlite.SqliteConnection connection, string churchId, DateOnly today, string actor)
    {
        var rows = new List<PackagePurgeRow>();
        using (var command = connection.CreateCommand())
        {
            command.CommandText = "SELECT id, service_date, service_name, created_utc, storage_path FROM service_packages WHERE church_id = $church";
            command.Parameters.AddWithValue("$church", churchId);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                rows.Add(new PackagePurgeRow(reader.GetString(0), reader.GetString(1), reader.GetString(2), ParseIso(reader.GetString(3)), reader.GetString(4)));
            }
        }
        // Uses the connection-taking KeepDays overload, so no second connection is opened while
        // the caller holds _gate.
        var deletes = ServicePackagePurgeRules.ChooseDeletes(rows, today, KeepDays(connection, churchId));
        var removed = 0;
        foreach (var entry in deletes)
        {
            try
            {
                // A file that is already missing does not block removal of its row.
                if (File.Exists(entry.StoragePath))
                {
                    File.Delete(entry.StoragePath);
                }
            }
            catch (IOException)
            {
                continue;
            }
            catch (UnauthorizedAccessException)
            {
                continue;
            }
            using var drop = connection.CreateCommand();
            // Matching storage_path as well as id removes only the row this entry was read from.
            drop.CommandText = "DELETE FROM service_packages WHERE id = $id AND storage_path = $path";
            drop.Parameters.AddWithValue("$id", entry.Id);
            drop.Parameters.AddWithValue("$path", entry.StoragePath);
            drop.ExecuteNonQuery();
            Log(connection, churchId, "purge", actor, entry.Id);
            removed++;
        }
        return removed;
    }

    /// <summary>
    /// Same lookup and default of 7 as the public KeepDays, but on the caller's connection.
    /// </summary>
    private int KeepDays(Microsoft.Data.Sqlite.SqliteConnection connection, string churchId)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT keep_days FROM church_package_keys WHERE church_id = $id";
        command.Parameters.AddWithValue("$id", churchId);
        var value = command.ExecuteScalar();
        return value == null || value is DBNull ? 7 : ServicePackagePurgeRules.ClampKeepDays(Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Maps a bearer token to its church id, or null. Only tokens with the prefix, the read scope
    /// and no revocation match.
    /// </summary>
    private string ChurchForToken(string token)
    {
        // The prefix check trims the token, but the hash below uses it untrimmed. A token with
        // surrounding whitespace passes this check and then finds no row.
        if (string.IsNullOrWhiteSpace(token) || token.Trim().StartsWith(TokenPrefix, StringComparison.Ordinal) == false)
        {
            return null;
        }
        lock (_gate)
        {
            using var connection = Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"SELECT church_id FROM package_devices
WHERE token_hash = $hash AND scope = $scope AND revoked_utc IS NULL";
            command.Parameters.AddWithValue("$hash", ServicePackageCrypto.HashToken(token));
            command.Parameters.AddWithValue("$scope", ReadScope);
            var value = command.ExecuteScalar();
            return value == null || value is DBNull ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Creates a church's package key on first need. A fresh random key is wrapped under the
    /// master-derived key, and the plaintext copy is zeroed before the row is stored with the
    /// default retention of 7 days.
    /// </summary>
    private void EnsureChurchKey(Microsoft.Data.Sqlite.SqliteConnection connection, string churchId)
    {
        using var probe = connection.CreateCommand();
        probe.CommandText = "SELECT COUNT(*) FROM church_package_keys WHERE church_id = $id";
        probe.Parameters.AddWithValue("$id", churchId);
        if (Convert.ToInt32(probe.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture) > 0)
        {
            return;
        }
        var key = ServicePackageCrypto.NewKey();
        var wrapped = ServicePackageCrypto.WrapKey(key, ServicePackageCrypto.KeyFromMaster(_masterKey));
        System.Security.Cryptography.CryptographicOperations.ZeroMemory(key);
        using var insert = connection.CreateCommand();
        insert.CommandText = "INSERT INTO church_package_keys (church_id, wrapped_key, keep_days) VALUES ($id, $wrap, $days)";
        insert.Parameters.AddWithValue("$id", churchId);
        insert.Parameters.AddWithValue("$wrap", Convert.ToBase64String(wrapped));
        insert.Parameters.AddWithValue("$days", 7);
        insert.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the plaintext church key, unwrapping the stored Base64 value with the master-derived
    /// key. A key made with a different master key fails inside UnwrapKey.
    /// </summary>
    private byte[] ReadChurchKey(Microsoft.Data.Sqlite.SqliteConnection connection, string churchId)
    {
        EnsureChurchKey(connection, churchId);
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT wrapped_key FROM church_package_keys WHERE church_id = $id";
        command.Parameters.AddWithValue("$id", churchId);
        var wrapped = Convert.FromBase64String(Convert.ToString(command.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty);
        return ServicePackageCrypto.UnwrapKey(wrapped, ServicePackageCrypto.KeyFromMaster(_masterKey));
    }

    /// <summary>
    /// Attempts only grow here, when a known code is tried after it expired. Approve treats five or
    /// more as expired.
    /// </summary>
    private void BumpAttempt(Microsoft.Data.Sqlite.SqliteConnection connection, string pairingId)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "UPDATE pairing_codes SET attempts = attempts + 1 WHERE id = $id";
        command.Parameters.AddWithValue("$id", pairingId);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Writes one audit row. A null church id becomes empty, the actor is cut to 80 characters and
    /// the detail to 240. The timestamp comes from the system clock, not from a time passed in by
    /// the caller.
    /// </summary>
    private void Log(Microsoft.Data.Sqlite.SqliteConnection connection, string churchId, string action, string actor, string detail)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "INSERT INTO package_log (church_id, action, actor, at_utc, detail) VALUES ($church, $action, $actor, $at, $detail)";
        command.Parameters.AddWithValue("$church", churchId ?? string.Empty);
        command.Parameters.AddWithValue("$action", action);
        command.Parameters.AddWithValue("$actor", Trim(actor, 80));
        command.Parameters.AddWithValue("$at", Iso(DateTime.UtcNow));
        command.Parameters.AddWithValue("$detail", Trim(detail, 240));
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Hashes the master-derived key bytes followed by the UTF-8 code and returns SHA-256 hex. With
    /// the key in front, a six-digit code cannot be matched against a plain hash of all million
    /// codes.
    /// </summary>
    private string CodeHash(string code)
    {
        var key = ServicePackageCrypto.KeyFromMaster(_masterKey);
        var codeBytes = System.Text.Encoding.UTF8.GetBytes(code);
        var combined = new byte[key.Length + codeBytes.Length];
        key.CopyTo(combined, 0);
        codeBytes.CopyTo(combined, key.Length);
        return ServicePackageCrypto.Sha256Hex(combined);
    }

    /// <summary>
    /// Staging files use the same per-church folder as finished packages, with an "upload-" prefix.
    /// </summary>
    private string UploadPath(string churchId, string uploadId)
    {
        return Path.Combine(_filesDirectory, Safe(churchId), "upload-" + uploadId + ".bin");
    }

    /// <summary>
    /// Each call opens a new connection, which the caller disposes. The database file is created on
    /// first open if it does not exist.
    /// </summary>
    private Microsoft.Data.Sqlite.SqliteConnection Open()
    {
        var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + _sqlitePath);
        connection.Open();
        return connection;
    }

    private static void Execute(Microsoft.Data.Sqlite.SqliteConnection connection, string sql)
    {
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Expects the columns in the order used by ListForDevice and TryReadForDevice: id, date, name,
    /// start, built by, created, SHA-256, size, method, version.
    /// </summary>
    private static ServicePackageSummary ReadSummary(Microsoft.Data.Sqlite.SqliteDataReader reader)
    {
        return new ServicePackageSummary
        {
            Id = reader.GetString(0),
            ServiceDate = reader.GetString(1),
            ServiceName = reader.GetString(2),
            ServiceStartLocal = reader.GetString(3),
            BuiltBy = reader.GetString(4),
            CreatedUtc = ParseIso(reader.GetString(5)),
            Sha256 = reader.GetString(6),
            Size = reader.GetInt64(7),
            ProMethod = reader.GetString(8),
            AppVersion = reader.GetString(9)
        };
    }

    /// <summary>
    /// Round-trip UTC text, such as 2000-01-02T03:04:05.0000000Z. A fixed width keeps the SQL
    /// string comparisons in time order.
    /// </summary>
    private static string Iso(DateTime value) => value.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// RoundtripKind keeps the trailing Z as DateTimeKind.Utc, so parsed values compare correctly
    /// with the utcNow arguments.
    /// </summary>
    private static DateTime ParseIso(string text) => DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
    /// <summary>
    /// Trims whitespace, then cuts to max characters. For example, Trim("  abcdef ", 3) returns
    /// "abc", and a null value returns empty.
    /// </summary>
    private static string Trim(string value, int max)
    {
        var trimmed = (value ?? string.Empty).Trim();
        return trimmed.Length > max ? trimmed[..max] : trimmed;
    }

    /// <summary>
    /// Builds a folder name from a church id by keeping only letters, digits, '-' and '_'. For
    /// example, "st-mary's 1" becomes "st-marys1", and an id with none of those characters becomes
    /// "church". Different ids can therefore share a folder.
    /// </summary>
    private static string Safe(string churchId)
    {
        var sb = new System.Text.StringBuilder(churchId.Length);
        foreach (var ch in churchId)
        {
            if (char.IsLetterOrDigit(ch) || ch == '-' || ch == '_')
            {
                sb.Append(ch);
            }
        }
        return sb.Length == 0 ? "church" : sb.ToString();
    }
}
