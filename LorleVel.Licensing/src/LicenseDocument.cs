/*
 * Keeps a CSV register of issued licenses and signs and checks the license files themselves.
 * CustomerRegisterCsv reads the whole register into rows, changes the list in memory, and rewrites
 * the entire file through one writer, so every save emits the current nine-column header even when
 * an older eight-column register was read. Support numbers are compared only after
 * SupportNumbers.Normalize, so differently typed forms of one number match. LicenseDocument.Sign
 * builds and signs a Standard.Licensing file from a LicenseRequest; TryVerify checks the signature
 * against a list of public keys and then the product feature, while TryInspect reads fields
 * without checking any signature.
 */
using System.Globalization;
using System.Text;

namespace LorleVel.Licensing;

/// <summary>
/// One register line. Every field is kept as raw text, so dates and numbers are neither parsed nor
/// checked here, and an empty string stands for a missing value.
/// </summary>
public sealed class CustomerRow
{
    public string Church { get; init; } = "";
    public string ContactName { get; init; } = "";
    public string Email { get; init; } = "";
    public string PurchaseDate { get; init; } = "";
    public string OrderNumber { get; init; } = "";
    public string LicenseId { get; init; } = "";
    public string SupportThrough { get; init; } = "";
    public string SupportNumber { get; init; } = "";
    public string LicenseFile { get; init; } = "";
}

public static class CustomerRegisterCsv
{
    /// <summary>
    /// Column order must match both the object initializer in Read and the append chain in Write.
    /// Read compares the header exactly and case-sensitively.
    /// </summary>
    public const string Header = "Church,ContactName,Email,PurchaseDate,OrderNumber,LicenseId,SupportThrough,SupportNumber,LicenseFile";

    // Registers written before support numbers lack that column; they still read, and Write adds it.
    private const string OldHeader = "Church,ContactName,Email,PurchaseDate,OrderNumber,LicenseId,SupportThrough,LicenseFile";

    /// <summary>
    /// Parses register text into rows after checking the first line against either header. Empty or
    /// whitespace-only text yields no rows rather than an error, but any other text must start with
    /// a known header or it throws. Rows with more columns than expected are accepted and the extra
    /// values ignored; rows with fewer throw.
    /// </summary>
    public static IReadOnlyList<CustomerRow> Read(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return [];
        }

        var rows = Parse(text);
        if (rows.Count == 0)
        {
            return [];
        }

        // The header is rebuilt from parsed fields, so a header written with quoted names still
        // compares equal to the plain constant.
        var header = string.Join(',', rows[0]);
        var legacy = string.Equals(header, OldHeader, StringComparison.Ordinal);
        if (!legacy && !string.Equals(header, Header, StringComparison.Ordinal))
        {
            throw new InvalidOperationException("The customer register header is not the LorleVel license register.");
        }

        // Eight columns for the older layout, nine for the current one.
        var legacyColumns = OldHeader.Split(',').Length;
        var columns = Header.Split(',').Length;
        var result = new List<CustomerRow>();
        for (var r = 1; r < rows.Count; r++)
        {
            var cols = rows[r];
            // A blank line parses as a single empty field and is skipped. A line of only commas is
            // not skipped; it reads as a row of empty fields if it has enough of them, and throws
            // otherwise.
            if (cols.Count == 1 && cols[0].Length == 0)
            {
                continue;
            }

            if (legacy)
            {
                if (cols.Count < legacyColumns)
                {
                    throw new InvalidOperationException("A customer row is missing a column.");
                }

                // Older rows have no support number column, so SupportNumber is left empty and
                // LicenseFile comes from the eighth field instead of the ninth.
                result.Add(new CustomerRow
                {
                    Church = cols[0], ContactName = cols[1], Email = cols[2], PurchaseDate = cols[3],
                    OrderNumber = cols[4], LicenseId = cols[5], SupportThrough = cols[6],
                    SupportNumber = string.Empty, LicenseFile = cols[7],
                });
                continue;
            }

            if (cols.Count < columns)
            {
                throw new InvalidOperationException("A customer row is missing a column.");
            }

            result.Add(new CustomerRow
            {
                Church = cols[0], ContactName = cols[1], Email = cols[2], PurchaseDate = cols[3],
                OrderNumber = cols[4], LicenseId = cols[5], SupportThrough = cols[6],
                SupportNumber = cols[7], LicenseFile = cols[8],
            });
        }

        return result;
    }

    /// <summary>
    /// Emits the current header first, so a null or empty list gives a header-only register. Each
    /// value goes through Csv, so a field holding a comma, quote or line break reads back unchanged
    /// through Parse.
    /// </summary>
    public static string Write(IReadOnlyList<CustomerRow> rows)
    {
        var sb = new StringBuilder();
        sb.AppendLine(Header);
        if (rows is null)
        {
            return sb.ToString();
        }

        foreach (var r in rows)
        {
            sb.Append(Csv(r.Church)).Append(',')
               .Append(Csv(r.ContactName)).Append(',')
               .Append(Csv(r.Email)).Append(',')
               .Append(Csv(r.PurchaseDate)).Append(',')
               .Append(Csv(r.OrderNumber)).Append(',')
               .Append(Csv(r.LicenseId)).Append(',')
               .Append(Csv(r.SupportThrough)).Append(',')
               .Append(Csv(r.SupportNumber)).Append(',')
               .Append(Csv(r.LicenseFile))
               .AppendLine();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Adds one row by reading the whole register, appending in memory and rewriting the file; a
    /// missing file starts from an empty list. The path check runs before any read, so a target
    /// inside a git checkout throws and nothing is written. A legacy register is rewritten in the
    /// current layout with empty support numbers.
    /// </summary>
    public static void Append(string path, CustomerRow row)
    {
        LicenseKeyStore.RefuseRepoPath(path);
        var existing = System.IO.File.Exists(path)
            ? Read(System.IO.File.ReadAllText(path))
            : (IReadOnlyList<CustomerRow>)[];
        var rows = new List<CustomerRow>(existing) { row };
        WriteFile(path, rows);
    }

    /// <summary>
    /// Returns null when the given text does not normalize or the file is absent, rather than
    /// throwing. A register with an unknown header still throws from Read.
    /// </summary>
    public static CustomerRow? FindBySupportNumber(string path, string supportNumber)
    {
        var normalized = SupportNumbers.Normalize(supportNumber);
        if (normalized is null || !System.IO.File.Exists(path))
        {
            return null;
        }

        // The last matching row wins.
        CustomerRow? found = null;
        foreach (var r in Read(System.IO.File.ReadAllText(path)))
        {
            // Both sides are normalized, so a stored "sw 4827 9153" matches a typed
            // "SW-4827-9153". Rows with an empty support number normalize to null and never match
            // a non-null key.
            if (string.Equals(SupportNumbers.Normalize(r.SupportNumber), normalized, StringComparison.Ordinal))
            {
                found = r;
            }
        }

        return found;
    }

    /// <summary>
    /// Points the last row carrying the support number at a new license id and file, keeping every
    /// other field, then rewrites the register. It throws instead of returning null when the number
    /// is malformed, the file is missing or no row matches.
    /// </summary>
    public static CustomerRow ReplaceLicense(string path, string supportNumber, string licenseId, string licenseFile)
    {
        var key = SupportNumbers.Normalize(supportNumber);
        if (key is null)
        {
            throw new InvalidOperationException("Support number must look like SW-4827-9153.");
        }

        if (!System.IO.File.Exists(path))
        {
            throw new InvalidOperationException("The customer register was not found.");
        }

        var rows = Read(System.IO.File.ReadAllText(path)).ToList();
        var at = -1;
        // The loop does not stop at the first hit, so with duplicate support numbers the final
        // matching row is the one replaced, consistent with FindBySupportNumber.
        for (var i = 0; i < rows.Count; i++)
        {
            if (string.Equals(SupportNumbers.Normalize(rows[i].SupportNumber), key, StringComparison.Ordinal))
            {
                at = i;
            }
        }

        if (at < 0)
        {
            throw new InvalidOperationException("No customer row has that support number.");
        }

        var found = rows[at];
        // The support number is stored in its normalized form, so a row previously saved as typed
        // text is rewritten as SW-####-####.
        var replacement = new CustomerRow
        {
            Church = found.Church, ContactName = found.ContactName, Email = found.Email,
            PurchaseDate = found.PurchaseDate, OrderNumber = found.OrderNumber, LicenseId = licenseId,
            SupportThrough = found.SupportThrough, SupportNumber = key, LicenseFile = licenseFile,
        };
        rows[at] = replacement;
        WriteFile(path, rows);
        return replacement;
    }

    private static void WriteFile(string path, IReadOnlyList<CustomerRow> rows)
    {
        // GetFullPath resolves a bare file name against the current directory, so the containing
        // folder can be found and created before writing.
        var folder = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }

        // UTF-8 without a BOM.
        System.IO.File.WriteAllText(path, Write(rows), new UTF8Encoding(false));
    }

    /// <summary>
    /// Quotes a value only when it contains a quote, comma, CR or LF, doubling inner quotes: He
    /// said "hi" becomes "He said ""hi""". A null becomes an empty field.
    /// </summary>
    private static string Csv(string value)
    {
        var v = value ?? string.Empty;
        return v.Contains('"') || v.Contains(',') || v.Contains('\n') || v.Contains('\r')
            ? "\"" + v.Replace("\"", "\"\"", StringComparison.Ordinal) + "\""
            : v;
    }

    /// <summary>
    /// Character-by-character CSV reader returning rows of fields. Inside quotes every character,
    /// commas, newlines and carriage returns included, is kept, and a doubled quote yields one
    /// quote. A quote seen outside quotes opens a quoted section even mid-field. Carriage returns
    /// outside quotes are dropped, so CRLF and LF files read alike.
    /// </summary>
    private static List<List<string>> Parse(string text)
    {
        var result = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        var quoted = false;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (quoted)
            {
                if (c == '"')
                {
                    // Lookahead tells an escaped quote from the closing one; skipping the second
                    // quote keeps it from reopening quoting.
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    field.Append(c);
                }

                continue;
            }

            if (c == '"')
            {
                quoted = true;
                continue;
            }

            if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
                continue;
            }

            if (c == '\n')
            {
                row.Add(field.ToString());
                field.Clear();
                result.Add(row);
                row = [];
                continue;
            }

            if (c == '\r')
            {
                continue;
            }

            field.Append(c);
        }

        // Flushes a final line that has no trailing newline. Text ending in a newline leaves an
        // empty field and row here, so no extra empty row is added.
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            result.Add(row);
        }

        return result;
    }
}

/// <summary>
/// Creates and verifies LorleVel licensing truth.
/// </summary>
public static class LicenseDocument
{
    /// <summary>Feature that must match.</summary>
    public const string ProductName = "PrineZo";

    /// <summary>
    /// Validates the request, fills in missing identifiers and returns the signed XML with the
    /// values actually embedded. Church and email are trimmed and email only needs an @.
    /// SupportThrough must match yyyy-MM-dd exactly after trimming, so a one-digit month fails, and
    /// a null value fails the parse and throws as well.
    /// </summary>
    public static IssuedLicense Sign(LicenseRequest request, LicenseKeyMaterial key)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(key);

        var church = (request.Church ?? "").Trim();
        var email = (request.Email ?? "").Trim();
        if (church.Length == 0)
        {
            throw new InvalidOperationException("A church name is required.");
        }

        if (!email.Contains('@'))
        {
            throw new InvalidOperationException("Email must contain @.");
        }

        if (!DateTime.TryParseExact(
                request.SupportThrough?.Trim(), "yyyy-MM-dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
        {
            throw new InvalidOperationException("SupportThrough must be yyyy-MM-dd.");
        }

        // The parse above already proved the trimmed text valid.
        // A caller naming a support number keeps it; otherwise a new one is created.
        var supportThrough = request.SupportThrough.Trim();
        // A blank support number gets a fresh random one; any other text must normalize or Sign
        // throws, so a pasted "sw 48279153" is stored as SW-4827-9153.
        var supportNumber = string.IsNullOrWhiteSpace(request.SupportNumber)
            ? SupportNumbers.Create()
            : SupportNumbers.Normalize(request.SupportNumber)
              ?? throw new InvalidOperationException("Support number must look like SW-4827-9153.");
        var contact = (request.ContactName ?? "").Trim();
        var order = (request.OrderNumber ?? "").Trim();
        // A missing or Guid.Empty id is replaced by a new Guid; any other given id is reused as
        // the license id.
        var id = request.LicenseId is { } requested && requested != Guid.Empty
            ? requested
            : Guid.NewGuid();

        // The product feature written here is the one TryVerify later demands. SupportThrough and
        // SupportNumber are written as attributes on every license, OrderNumber and ContactName
        // only when non-empty, and no expiration is set.
        var license = Standard.Licensing.License.New()
            .WithUniqueIdentifier(id)
            .As(Standard.Licensing.LicenseType.Standard)
            .WithProductFeatures(features => features.Add("Product", ProductName))
            .WithAdditionalAttributes(attributes =>
            {
                attributes.Add("SupportThrough", supportThrough);
                attributes.Add("SupportNumber", supportNumber);
                if (order.Length > 0)
                {
                    attributes.Add("OrderNumber", order);
                }

                if (contact.Length > 0)
                {
                    attributes.Add("ContactName", contact);
                }
            })
            .LicensedTo(church, email)
            .CreateAndSignWithPrivateKey(key.PrivateKey, key.PassPhrase);

        // Xml is the full signed document; the other fields echo the trimmed, normalized or
        // generated values that went into it.
        return new IssuedLicense
        {
            Id = license.Id,
            Xml = license.ToString() ?? "",
            SupportNumber = supportNumber,
            SupportThrough = supportThrough,
            Church = church,
            Email = email,
            ContactName = contact,
            OrderNumber = order,
        };
    }

    /// <summary>True when any accepted public key verifies the file. The failure says why not.</summary>
    public static bool TryVerify(
        string? licenseXml,
        IReadOnlyList<string> publicKeys,
        out string failure)
    {
        // The message is set first so each early return carries one; only the success path clears
        // it.
        failure = "That text is not a LorleVel license file.";
        if (string.IsNullOrWhiteSpace(licenseXml) || publicKeys is null || publicKeys.Count == 0)
        {
            return false;
        }

        Standard.Licensing.License license;
        try
        {
            license = Standard.Licensing.License.Load(licenseXml);
        }
        catch (Exception)
        {
            // Not a Standard.Licensing file at all. The preset message already says so.
            return false;
        }

        var verified = false;
        // Keys are tried in order and the first one that validates wins. Blank entries are
        // skipped, so a list of only blank keys ends as a signature failure.
        foreach (var publicKey in publicKeys)
        {
            if (string.IsNullOrWhiteSpace(publicKey))
            {
                continue;
            }

            var failures = license.Validate().Signature(publicKey.Trim()).AssertValidLicense().ToList();
            if (failures.Count == 0)
            {
                verified = true;
                break;
            }
        }

        if (!verified)
        {
            failure = "That license is not signed for this copy of LorleVel.";
            return false;
        }

        // The product check runs only after a signature passes, so a signed file for another
        // product gets its own message. Expiration is not checked here.
        if (!string.Equals(license.ProductFeatures.Get("Product"), ProductName, StringComparison.Ordinal))
        {
            failure = "That license is not a LorleVel license.";
            return false;
        }

        failure = "";
        return true;
    }

    /// <summary>
    /// Reads license fields for display without checking the signature, so use TryVerify where
    /// validity matters. Missing attributes become empty strings, and any load failure returns
    /// false with inspection left null.
    /// </summary>
    public static bool TryInspect(string? licenseXml, out LicenseInspection? inspection)
    {
        inspection = null;
        if (string.IsNullOrWhiteSpace(licenseXml))
        {
            return false;
        }

        try
        {
            var license = Standard.Licensing.License.Load(licenseXml);
            // HasExpiration comes from a plain text search for the Expiration element rather than
            // from the parsed license.
            inspection = new LicenseInspection
            {
                Church = license.Customer?.Name ?? "",
                Email = license.Customer?.Email ?? "",
                Id = license.Id.ToString("D"),
                SupportThrough = license.AdditionalAttributes.Get("SupportThrough") ?? "",
                SupportNumber = license.AdditionalAttributes.Get("SupportNumber") ?? "",
                Product = license.ProductFeatures.Get("Product") ?? "",
                HasExpiration = licenseXml.Contains("<Expiration>", StringComparison.Ordinal),
            };
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}

/// <summary>
/// Input to Sign. Text fields are trimmed there, and a null or empty LicenseId asks for a new Guid.
/// </summary>
public sealed class LicenseRequest
{
    public Guid? LicenseId { get; init; }
    public string Church { get; init; } = "";
    public string Email { get; init; } = "";
    public string ContactName { get; init; } = "";
    public string OrderNumber { get; init; } = "";
    public string SupportThrough { get; init; } = "";

    // Empty asks Sign to create a new support number.
    public string SupportNumber { get; init; } = "";
}

/// <summary>
/// Output of Sign: the signed XML and the normalized values it embedded.
/// </summary>
public sealed class IssuedLicense
{
    public Guid Id { get; init; }
    public string Xml { get; init; } = "";
    public string SupportNumber { get; init; } = "";
    public string SupportThrough { get; init; } = "";
    public string Church { get; init; } = "";
    public string Email { get; init; } = "";
    public string ContactName { get; init; } = "";
    public string OrderNumber { get; init; } = "";
}

/// <summary>
/// Field values read by TryInspect, unverified; Id uses the hyphenated "D" Guid format.
/// </summary>
public sealed class LicenseInspection
{
    public string Church { get; init; } = "";
    public string Email { get; init; } = "";
    public string Id { get; init; } = "";
    public string SupportThrough { get; init; } = "";

    // Empty when the license carries no support number.
    public string SupportNumber { get; init; } = "";
    public string Product { get; init; } = "";
    public bool HasExpiration { get; init; }
}
