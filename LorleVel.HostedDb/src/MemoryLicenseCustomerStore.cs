/*
 * Keeps license customer records in process memory. The personal fields are encrypted, and rows
 * are found by keyed lookup values taken from the order number, the lowercased email and the
 * normalized support number. StoredRow.Protect runs on every write and StoredRow.Open on every
 * read, so callers get decrypted records while the dictionary holds ciphertext. Every access to
 * the rows and the alert set goes through one lock; the encryption for a write happens before the
 * lock is taken. The dictionary is keyed by order lookup, so it holds one row per order, and email
 * and support searches scan all rows.
 */
using System.Collections.Concurrent;
using LorleVel.Licensing;

namespace LorleVel.HostedDb;

/// <summary>Thread-safe in-process store. Personal data still passes through field encryption.</summary>
public sealed class MemoryLicenseCustomerStore : ILicenseCustomerStore
{
    /// <summary>
    /// Holds three keyed lookups, used for matching without decrypting, and the record's fields as
    /// ciphertext. Emailed and CreatedUtc are kept plain.
    /// </summary>
    private sealed class StoredRow
    {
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

        /// <summary>
        /// Joins the ciphertext columns with no separators, leaving out the lookups, Emailed and
        /// CreatedUtc; StoredCipher returns the result.
        /// </summary>
        public string Joined() =>
            Church + Contact + Email + PurchaseDate + OrderNumber + LicenseId +
            SupportThrough + SupportNumber + LicenseFile + Language;

        /// <summary>
        /// The support number is normalized before both its lookup and its stored value, so a
        /// search normalized the same way matches whatever the formatting; a number that Normalize
        /// rejects is stored and indexed as empty. The email is trimmed and lowercased only for its
        /// lookup. The order number is indexed exactly as given.
        /// </summary>
        public static StoredRow Protect(LicenseCustomerRecord record, byte[] masterKey, byte[] lookupKey)
        {
            string support = SupportNumbers.Normalize(record.SupportNumber) ?? string.Empty;
            return new StoredRow
            {
                OrderLookup = LicenseFieldCipher.Index(lookupKey, record.OrderNumber),
                EmailLookup = LicenseFieldCipher.Index(lookupKey, record.Email.Trim().ToLowerInvariant()),
                SupportLookup = LicenseFieldCipher.Index(lookupKey, support),
                Church = LicenseFieldCipher.Protect(record.Church, masterKey),
                Contact = LicenseFieldCipher.Protect(record.ContactName, masterKey),
                Email = LicenseFieldCipher.Protect(record.Email, masterKey),
                PurchaseDate = LicenseFieldCipher.Protect(record.PurchaseDate, masterKey),
                OrderNumber = LicenseFieldCipher.Protect(record.OrderNumber, masterKey),
                LicenseId = LicenseFieldCipher.Protect(record.LicenseId, masterKey),
                SupportThrough = LicenseFieldCipher.Protect(record.SupportThrough, masterKey),
                SupportNumber = LicenseFieldCipher.Protect(support, masterKey),
                LicenseFile = LicenseFieldCipher.Protect(record.LicenseFile, masterKey),
                Language = LicenseFieldCipher.Protect(record.Language, masterKey),
                Emailed = record.Emailed,
                CreatedUtc = record.CreatedUtc
            };
        }

        /// <summary>
        /// Reverses Protect field by field; the support number comes back in its normalized form.
        /// </summary>
        public LicenseCustomerRecord Open(byte[] masterKey) => new()
        {
            Church = LicenseFieldCipher.Open(Church, masterKey),
            ContactName = LicenseFieldCipher.Open(Contact, masterKey),
            Email = LicenseFieldCipher.Open(Email, masterKey),
            PurchaseDate = LicenseFieldCipher.Open(PurchaseDate, masterKey),
            OrderNumber = LicenseFieldCipher.Open(OrderNumber, masterKey),
            LicenseId = LicenseFieldCipher.Open(LicenseId, masterKey),
            SupportThrough = LicenseFieldCipher.Open(SupportThrough, masterKey),
            SupportNumber = LicenseFieldCipher.Open(SupportNumber, masterKey),
            LicenseFile = LicenseFieldCipher.Open(LicenseFile, masterKey),
            Language = LicenseFieldCipher.Open(Language, masterKey),
            Emailed = Emailed,
            CreatedUtc = CreatedUtc
        };
    }

    private readonly byte[] _masterKey;
    private readonly byte[] _lookupKey;
    /// <summary>
    /// Guards both _rows and _alerts.
    /// </summary>
    private readonly object _gate = new();
    /// <summary>
    /// Keyed by order lookup, so TryInsert and Update find the same row only when given identical
    /// order number text.
    /// </summary>
    private readonly Dictionary<string, StoredRow> _rows = new(StringComparer.Ordinal);
    /// <summary>
    /// Remembers order and step pairs already alerted; it is never cleared.
    /// </summary>
    private readonly HashSet<string> _alerts = new(StringComparer.Ordinal);

    public MemoryLicenseCustomerStore(byte[] masterKey)
    {
        _masterKey = masterKey;
        // Derived once from the master key, so both the indexes and the ciphertext depend on the
        // key given here.
        _lookupKey = LicenseFieldCipher.LookupKey(masterKey);
    }

    /// <summary>
    /// Returns one order's raw ciphertext, or empty when that order is absent.
    /// </summary>
    public string StoredCipher(string orderNumber)
    {
        string lookup = LicenseFieldCipher.Index(_lookupKey, orderNumber);
        lock (_gate)
        {
            return _rows.TryGetValue(lookup, out StoredRow? row) ? row.Joined() : string.Empty;
        }
    }

    public LicenseCustomerRecord? FindByOrder(string orderNumber)
    {
        string lookup = LicenseFieldCipher.Index(_lookupKey, orderNumber);
        // An empty index is treated as no match and returns before taking the lock.
        if (lookup.Length == 0) return null;
        lock (_gate)
        {
            return _rows.TryGetValue(lookup, out StoredRow? row) ? row.Open(_masterKey) : null;
        }
    }

    public LicenseCustomerRecord? FindLatestByEmail(string email)
    {
        string lookup = LicenseFieldCipher.Index(_lookupKey, email.Trim().ToLowerInvariant());
        return Latest(lookup, row => row.EmailLookup);
    }

    public LicenseCustomerRecord? FindLatestBySupportNumber(string supportNumber)
    {
        string? normalized = SupportNumbers.Normalize(supportNumber);
        if (normalized is null) return null;
        string lookup = LicenseFieldCipher.Index(_lookupKey, normalized);
        return Latest(lookup, row => row.SupportLookup);
    }

    /// <summary>
    /// Returns false rather than overwriting when the order is already present; the existing row is
    /// left unchanged.
    /// </summary>
    public bool TryInsert(LicenseCustomerRecord record)
    {
        StoredRow row = StoredRow.Protect(record, _masterKey, _lookupKey);
        lock (_gate)
        {
            if (_rows.ContainsKey(row.OrderLookup)) return false;
            _rows[row.OrderLookup] = row;
            return true;
        }
    }

    /// <summary>
    /// Replaces the whole row and recomputes the email and support lookups, so a changed email
    /// moves the record under the new email. Throws if the order was never inserted.
    /// </summary>
    public void Update(LicenseCustomerRecord record)
    {
        StoredRow row = StoredRow.Protect(record, _masterKey, _lookupKey);
        lock (_gate)
        {
            if (!_rows.ContainsKey(row.OrderLookup)) throw new InvalidOperationException("That license order is not in the register.");
            _rows[row.OrderLookup] = row;
        }
    }

    /// <summary>
    /// Sorted by PurchaseDate then CreatedUtc, both compared as ordinal strings.
    /// </summary>
    public IReadOnlyList<LicenseCustomerRecord> List()
    {
        lock (_gate)
        {
            return _rows.Values
                .Select(row => row.Open(_masterKey))
                .OrderBy(row => row.PurchaseDate, StringComparer.Ordinal)
                .ThenBy(row => row.CreatedUtc, StringComparer.Ordinal)
                .ToList();
        }
    }

    /// <summary>
    /// Returns true only the first time an order and trimmed step pair is seen. Example: ("A1",
    /// "email ") returns true, then ("A1", "email") returns false.
    /// </summary>
    public bool TryNoteAlert(string orderNumber, string step)
    {
        string key = LicenseFieldCipher.Index(_lookupKey, orderNumber) + "|" + (step ?? string.Empty).Trim();
        lock (_gate)
        {
            return _alerts.Add(key);
        }
    }

    /// <summary>
    /// Decrypts every matching row, sorts oldest first and takes the last one, so the latest
    /// purchase wins and CreatedUtc breaks ties. Returns null when nothing matches or the lookup is
    /// empty.
    /// </summary>
    private LicenseCustomerRecord? Latest(string lookup, Func<StoredRow, string> field)
    {
        if (lookup.Length == 0) return null;
        lock (_gate)
        {
            return _rows.Values
                .Where(row => string.Equals(field(row), lookup, StringComparison.Ordinal))
                .Select(row => row.Open(_masterKey))
                .OrderBy(row => row.PurchaseDate, StringComparer.Ordinal)
                .ThenBy(row => row.CreatedUtc, StringComparer.Ordinal)
                .LastOrDefault();
        }
    }
}
