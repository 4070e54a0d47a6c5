using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LorleVel.HostedDb;
using LorleVel.Licensing;
using LorleVel.Tithely;
using Xunit;

namespace PrineZo.Tests;

// The licensing, hosted-database and Tithe.ly parts (LorleVel.Licensing, LorleVel.Tithely, LorleVel.HostedDb): member-field encryption, the
// presentation service package, support numbers, the Tithe.ly import plan and Stripe webhooks.
public class LicensingHostedTests
{
    /// <summary>
    /// Static, so it is built once for the class and shared by every fact that seals or indexes a
    /// value; tests that need a wrong key generate a second set instead of touching this one.
    /// </summary>
    private static readonly MemberFieldKeys Keys = MemberFieldKeys.Generate();

    // ---- Member-field encryption ------------------------------------------------------------

    [Fact]
    public void Member_field_round_trips_through_an_envelope_and_its_blind_index_ignores_case()
    {
        // The result is an envelope: the text prefix followed by the sealed bytes in base64, which
        // is why the tamper test can strip the prefix and decode the rest.
        var sealedText = MemberFieldCipher.Encrypt("ann@example.org", Keys);

        Assert.StartsWith(MemberFieldCipher.TextPrefix, sealedText);
        Assert.True(MemberFieldCipher.IsEnvelope(sealedText));
        Assert.Equal("ann@example.org", MemberFieldCipher.Decrypt(sealedText, Keys));
        // Encrypting an envelope again leaves it as it is.
        Assert.Equal(sealedText, MemberFieldCipher.Encrypt(sealedText, Keys));
        // The same logical value gives the same index; another column gives another.
        Assert.Equal(
            MemberFieldCipher.BlindIndex(Keys, "Email", MemberFieldCipher.Canonical("Email", " ANN@example.org")),
            MemberFieldCipher.BlindIndex(Keys, "`email`", MemberFieldCipher.Canonical("email", "ann@example.org")));
        // Above, Canonical removes the leading space and upper case of the value, and BlindIndex
        // treats a backquoted lower-case column name like the plain one, so both sides hash the
        // same input; here the value matches but the column differs, and the index is expected to
        // differ, so one column's index cannot be matched against another's.
        Assert.NotEqual(
            MemberFieldCipher.BlindIndex(Keys, "Email", "ann@example.org"),
            MemberFieldCipher.BlindIndex(Keys, "AltEmail", "ann@example.org"));
    }

    /// <summary>
    /// Covers both forms of envelope, text and bytes, against two kinds of failure: a changed byte
    /// and a key set other than the one that sealed it.
    /// </summary>
    [Fact]
    public void Member_field_envelopes_that_were_changed_or_sealed_under_another_key_are_refused()
    {
        // The null-forgiving mark only quiets the nullable return of Encrypt; a non-empty input is
        // expected to give an envelope.
        var sealedText = MemberFieldCipher.Encrypt("555-0100", Keys)!;
        // Removing the text prefix and decoding the base64 gives the raw envelope, so one bit of
        // it can be changed without breaking the envelope format itself.
        var raw = Convert.FromBase64String(sealedText.Substring(MemberFieldCipher.TextPrefix.Length));
        // Flipping the low bit of the last byte leaves a well-formed envelope of the same length;
        // decryption must notice the change and throw, not return altered text.
        raw[raw.Length - 1] ^= 0x01;
        var tampered = MemberFieldCipher.TextPrefix + Convert.ToBase64String(raw);

        // MemberFieldException is the only failure type expected here, so callers can tell a
        // refused envelope from other errors.
        Assert.Throws<MemberFieldException>(() => MemberFieldCipher.Decrypt(tampered, Keys));
        // A freshly generated key set cannot open what the shared set sealed, and this is reported
        // the same way as a changed envelope.
        Assert.Throws<MemberFieldException>(() => MemberFieldCipher.Decrypt(sealedText, MemberFieldKeys.Generate()));
        // EncryptBytes has no text prefix to strip, so its last byte is flipped directly and the
        // same refusal is expected.
        var bytes = MemberFieldCipher.EncryptBytes(new byte[] { 1, 2, 3 }, Keys)!;
        bytes[bytes.Length - 1] ^= 0x01;
        Assert.Throws<MemberFieldException>(() => MemberFieldCipher.DecryptBytes(bytes, Keys));
    }

    /// <summary>
    /// Envelope detection decides whether Decrypt works at all, so anything that is not a whole
    /// envelope must be passed through as it is.
    /// </summary>
    [Fact]
    public void Member_field_envelope_detection_passes_plain_and_short_values_through()
    {
        // Text without the prefix is never an envelope.
        Assert.False(MemberFieldCipher.IsEnvelope("plain text"));
        // The prefix alone is not enough: the rest must decode as base64, and the exclamation mark
        // and space here cannot.
        Assert.False(MemberFieldCipher.IsEnvelope(MemberFieldCipher.TextPrefix + "not base64!"));
        // Shorter than nonce and tag together.
        Assert.False(MemberFieldCipher.IsEnvelope(MemberFieldCipher.TextPrefix + Convert.ToBase64String(new byte[27])));
        // Rows not yet migrated still read as their plain text.
        Assert.Equal("Ann", MemberFieldCipher.Decrypt("Ann", Keys));
        // Null reads back as the empty string, not as null.
        Assert.Equal(string.Empty, MemberFieldCipher.Decrypt(null, Keys));
        var plainBytes = new byte[] { 9, 8, 7 };
        // Assert.Same checks identity, so bytes that are not an envelope come back as the very
        // array passed in.
        Assert.Same(plainBytes, MemberFieldCipher.DecryptBytes(plainBytes, Keys));
    }

    /// <summary>
    /// The SQL rewriter sits between the program's statements and the database; it seals written
    /// member values and moves equality lookups onto the matching blind index column.
    /// </summary>
    [Fact]
    public void Sql_rewrite_seals_written_member_values_and_looks_them_up_by_blind_index()
    {
        // Each tuple is table, column and type; a column named with the bidx_ prefix beside Email
        // tells the rewriter that Email has a blind index to fill and to search.
        var schema = MemoryMemberSchema.Of(
            ("people", "PersonID", "int"),
            ("people", "Email", "varchar"),
            ("people", "bidx_Email", "char"));

        // One parameter name is given without the at sign and one with it; the rewritten
        // parameters are read back under the at-sign form, so both spellings are accepted and
        // normalized.
        var insert = MemberFieldSql.Rewrite(
            "INSERT INTO people (PersonID, Email) VALUES (@id, @email)",
            new Dictionary<string, object> { ["id"] = 7, ["@email"] = "Ann@Example.org" },
            schema, Keys);

        // The blind index column and its new parameter are appended at the end of both the column
        // list and the value list, keeping each value in line with its column.
        Assert.Equal("INSERT INTO people (PersonID, Email, bidx_Email) VALUES (@id, @email, @bidx_Email)", insert.Sql);
        // A non-member column keeps its value unchanged.
        Assert.Equal(7, insert.Parameters["@id"]);
        // The written email parameter is now an envelope that opens to the original mixed-case
        // text, so case survives sealing even though the index ignores it.
        Assert.Equal("Ann@Example.org", MemberFieldCipher.Decrypt((string)insert.Parameters["@email"], Keys));

        // An equality test on the plain value cannot match sealed column text, so the select is
        // expected to compare the blind index instead.
        var select = MemberFieldSql.Rewrite(
            "SELECT PersonID FROM people WHERE Email = @email",
            new Dictionary<string, object> { ["@email"] = "ann@example.org" },
            schema, Keys);

        // The whole Email condition is replaced, not extended: the sealed column is no longer
        // named in the WHERE clause.
        Assert.Equal("SELECT PersonID FROM people WHERE bidx_Email = @bidx_Email", select.Sql);
        // The lookup finds the row the insert wrote.
        Assert.Equal(insert.Parameters["@bidx_Email"], select.Parameters["@bidx_Email"]);

        // An update sets the blind index beside the value, still apart from a WHERE on the next line.
        var update = MemberFieldSql.Rewrite(
            "UPDATE people\n  SET Email = @email\n  WHERE PersonID = @id",
            new Dictionary<string, object> { ["@email"] = "ann@example.org", ["@id"] = 7 },
            schema, Keys);
        // The blind index assignment is added right after the member assignment, and the line
        // break before WHERE becomes a single space, so the expected text differs from the input
        // layout.
        Assert.Equal("UPDATE people\n  SET Email = @email, bidx_Email = @bidx_Email WHERE PersonID = @id", update.Sql);
        // The update's index equals the insert's for the same address in another case, which is
        // what lets later lookups find the changed row.
        Assert.Equal(insert.Parameters["@bidx_Email"], update.Parameters["@bidx_Email"]);
    }

    /// <summary>
    /// With no blind index column for LastName, a LIKE cannot use an index, so the rewriter is
    /// expected to move it out of the SQL.
    /// </summary>
    [Fact]
    public void Sql_rewrite_turns_a_member_like_into_a_filter_and_refuses_what_it_cannot_do()
    {
        // This schema has no bidx_LastName column, unlike the Email schema above.
        var schema = MemoryMemberSchema.Of(("people", "LastName", "varchar"));

        var select = MemberFieldSql.Rewrite(
            "SELECT * FROM people WHERE LastName LIKE @name",
            new Dictionary<string, object> { ["@name"] = "Le%" }, schema, Keys);

        // The LIKE condition becomes 1=1, so the database returns every row the rest of the WHERE
        // allows and the pattern is checked afterwards.
        Assert.Equal("SELECT * FROM people WHERE 1=1", select.Sql);
        // Exactly one filter is produced, naming the column and carrying the pattern from the
        // parameter.
        var filter = Assert.Single(select.LikeFilters);
        Assert.Equal("LastName", filter.Column);
        // Like applies SQL LIKE rules: with the percent sign only at the end, the value must start
        // with the given letters, so a value that merely contains them later is rejected.
        Assert.True(MemberFieldSql.Like("Lee", filter.Pattern));
        Assert.False(MemberFieldSql.Like("Ale", filter.Pattern));

        // A filter applied to returned rows cannot narrow a DELETE, which returns no rows, so this
        // statement is refused rather than run on every row.
        Assert.Throws<MemberFieldException>(() => MemberFieldSql.Rewrite(
            "DELETE FROM people WHERE LastName LIKE 'Le%'", null, schema, Keys));
        // Rewriting without keys is refused even for a statement that names no member column.
        Assert.Throws<MemberFieldException>(() => MemberFieldSql.Rewrite("SELECT 1", null, schema, null));
        // Schema statements pass through untouched.
        Assert.Equal("ALTER TABLE people ADD Email TEXT",
            MemberFieldSql.Rewrite("ALTER TABLE people ADD Email TEXT", null, schema, Keys).Sql);
    }

    // A member LIKE read back as a filter can only narrow what the SQL returns: beside an OR, or
    // under a LIMIT, it would drop rows the statement asked for, so such a SELECT is refused.
    [Fact]
    public void Sql_rewrite_refuses_a_member_like_beside_an_or_or_under_a_limit()
    {
        // PersonID is a plain column here, so only the LastName LIKE needs special handling.
        var schema = MemoryMemberSchema.Of(("people", "PersonID", "int"), ("people", "LastName", "varchar"));
        var values = new Dictionary<string, object> { ["@name"] = "Le%", ["@id"] = 7 };

        // With an OR beside it, a row could be wanted through the other branch yet fail the LIKE
        // filter, so the whole SELECT is refused.
        Assert.Throws<MemberFieldException>(() => MemberFieldSql.Rewrite(
            "SELECT * FROM people WHERE LastName LIKE @name OR PersonID = @id", values, schema, Keys));
        // A LIMIT picks rows before the filter runs, so filtering afterwards could return fewer
        // rows than asked for; refused as well.
        Assert.Throws<MemberFieldException>(() => MemberFieldSql.Rewrite(
            "SELECT * FROM people WHERE LastName LIKE @name ORDER BY PersonID LIMIT 1", values, schema, Keys));
        // An OR in parentheses of its own leaves the LIKE narrowing every row.
        var select = MemberFieldSql.Rewrite(
            "SELECT * FROM people WHERE (PersonID = @id OR PersonID = 8) AND LastName LIKE @name", values, schema, Keys);
        // The parenthesized OR is kept exactly as written; only the LIKE becomes 1=1.
        Assert.Equal("SELECT * FROM people WHERE (PersonID = @id OR PersonID = 8) AND 1=1", select.Sql);
        // The LIKE still comes back as the only filter.
        Assert.Equal("LastName", Assert.Single(select.LikeFilters).Column);
    }

    // A REPLACE writes member values as an INSERT does, and a function call earlier in the value
    // list keeps the later member value and its blind index in their own places.
    [Fact]
    public void Sql_rewrite_seals_a_replace_and_a_member_value_written_after_a_function_call()
    {
        // Same schema as the insert test, so the blind index column is known for Email.
        var schema = MemoryMemberSchema.Of(
            ("people", "PersonID", "int"),
            ("people", "Email", "varchar"),
            ("people", "bidx_Email", "char"));
        // Each pair is the input statement and the exact text expected after rewriting.
        foreach (var (sql, expected) in new[]
        {
            ("REPLACE INTO people (PersonID, Email) VALUES (@id, @email)",
             "REPLACE INTO people (PersonID, Email, bidx_Email) VALUES (@id, @email, @bidx_Email)"),
            ("INSERT INTO people (PersonID, Email) VALUES (GREATEST(@id, 1), @email)",
             "INSERT INTO people (PersonID, Email, bidx_Email) VALUES (GREATEST(@id, 1), @email, @bidx_Email)"),
        })
        {
            // Both statements share one parameter set, so any difference in results comes from the
            // SQL text alone.
            var written = MemberFieldSql.Rewrite(sql, new Dictionary<string, object> { ["@id"] = 7, ["@email"] = "ann@example.org" }, schema, Keys);

            // In the second case the comma inside the function call must not be taken as a
            // separator between values, or the blind index would be placed against the wrong
            // column.
            Assert.Equal(expected, written.Sql);
            // Checking the envelope first makes a failure show whether the value was sealed at
            // all, before checking that it opens to the original.
            Assert.True(MemberFieldCipher.IsEnvelope((string)written.Parameters["@email"]));
            Assert.Equal("ann@example.org", MemberFieldCipher.Decrypt((string)written.Parameters["@email"], Keys));
        }
    }

    // ---- Presentation service package -------------------------------------------------------

    [Fact]
    public void Service_package_is_zipped_sealed_opened_and_unzipped_back()
    {
        // A unique folder under the temp path keeps parallel or repeated runs from sharing files.
        var work = Path.Combine(Path.GetTempPath(), "lic-pkg-" + Guid.NewGuid().ToString("N"));
        var source = Path.Combine(work, "source");
        var target = Path.Combine(work, "target");
        Directory.CreateDirectory(source);
        try
        {
            File.WriteAllText(Path.Combine(source, "order.txt"), "Welcome\nHymn 12");
            var manifest = new ServicePackageManifest { PlanId = 4, ServiceDate = "2026-12-13", ServiceName = "Morning" };
            // The zip is built from the folder's files plus the manifest; the error text is used
            // as the assertion message, so a failure reports why.
            Assert.True(ServicePackageArchive.TryZipFolder(source, manifest, out var zip, out var zipError), zipError);

            // The church key is the long-lived secret; the package itself is sealed under a key
            // that is wrapped with it.
            var churchKey = ServicePackageCrypto.NewKey();
            // Seal returns the sealed blob, the wrapped package key and a SHA-256 of the blob.
            var sealedPackage = ServicePackageCrypto.Seal(zip, churchKey);
            // The stored hash is the hex SHA-256 of the blob exactly as sealed, so it can be
            // checked before any decryption.
            Assert.Equal(ServicePackageCrypto.Sha256Hex(sealedPackage.Blob), sealedPackage.Sha256);

            // TryOpen needs the blob, its wrapped key and the church key together; it returns the
            // original zip bytes.
            Assert.True(ServicePackageCrypto.TryOpen(sealedPackage.Blob, sealedPackage.WrappedKey, churchKey, out var plain, out var openError), openError);
            // Unzipping writes the files under the target folder and returns the manifest read
            // from the archive.
            Assert.True(ServicePackageArchive.TryUnzip(plain, target, out var opened, out var unzipError), unzipError);
            Assert.Equal("Morning", opened!.ServiceName);
            Assert.Equal("Welcome\nHymn 12", File.ReadAllText(Path.Combine(target, "order.txt")));
        }
        finally
        {
            // Deleting recursively in finally removes the temp tree even when an assertion above
            // fails.
            Directory.Delete(work, true);
        }
    }

    [Fact]
    public void Service_package_refuses_a_changed_blob_another_church_key_and_a_foreign_file()
    {
        // Seal does not need real zip bytes, so plain text is enough to test the refusals.
        var churchKey = ServicePackageCrypto.NewKey();
        var sealedPackage = ServicePackageCrypto.Seal(Encoding.UTF8.GetBytes("zip bytes"), churchKey);

        // Cloning keeps the original blob intact for the later cases.
        var changed = (byte[])sealedPackage.Blob.Clone();
        changed[changed.Length - 1] ^= 0x01;
        // On failure the out value is an empty array, never null or partly decrypted data.
        Assert.False(ServicePackageCrypto.TryOpen(changed, sealedPackage.WrappedKey, churchKey, out var plain, out var error));
        Assert.Empty(plain);
        Assert.Equal("The package was changed or the key is wrong.", error);

        // A different church key is reported by its own message, distinct from a changed blob.
        Assert.False(ServicePackageCrypto.TryOpen(sealedPackage.Blob, sealedPackage.WrappedKey, ServicePackageCrypto.NewKey(), out _, out error));
        Assert.Equal("The package key does not match this church.", error);

        // Changing the first byte produces the third message, so the blob's start is checked
        // before decryption.
        var notOurs = (byte[])sealedPackage.Blob.Clone();
        notOurs[0] = (byte)'X';
        Assert.False(ServicePackageCrypto.TryOpen(notOurs, sealedPackage.WrappedKey, churchKey, out _, out error));
        Assert.Equal("The package is not a LorleVel service package.", error);
    }

    // ---- Licence documents (LorleVel.Licensing) ------------------------------------------------

    private static readonly LicenseKeyMaterial KeyMaterial = LicenseKeyStore.Generate();

    /// <summary>
    /// Every field a licence needs, with the order number and support date filled in; tests change
    /// copies of this when a rule must fail.
    /// </summary>
    private static LicenseRequest Request() => new LicenseRequest
    {
        Church = "Grace Chapel", Email = "office@grace.example", ContactName = "Robin",
        OrderNumber = "cs_1", SupportThrough = "2027-12-13",
    };

    [Fact]
    public void License_is_signed_and_verifies_only_unaltered_under_its_own_key()
    {
        // Sign builds the licence XML, signs it with the private key and assigns a support number
        // when none was requested.
        var issued = LicenseDocument.Sign(Request(), KeyMaterial);

        // SW followed by two groups of four digits is the support number format used throughout
        // the licensing code.
        Assert.Matches("^SW-[0-9]{4}-[0-9]{4}$", issued.SupportNumber);
        // Verification is given a list of public keys and succeeds when the matching key is
        // anywhere in it.
        Assert.True(LicenseDocument.TryVerify(issued.Xml, new[] { "", KeyMaterial.PublicKey }, out var failure), failure);
        // TryInspect reads the fields without checking the signature.
        Assert.True(LicenseDocument.TryInspect(issued.Xml, out var inspection));
        Assert.Equal("Grace Chapel", inspection!.Church);
        Assert.Equal("2027-12-13", inspection.SupportThrough);

        // Changing only the church name inside the signed XML must break the signature.
        var altered = issued.Xml.Replace("Grace Chapel", "Other Chapel");
        Assert.False(LicenseDocument.TryVerify(altered, new[] { KeyMaterial.PublicKey }, out failure));
        // An altered licence gets the same message as one signed by another key.
        Assert.Equal("That license is not signed for this copy of LorleVel.", failure);
        Assert.False(LicenseDocument.TryVerify(issued.Xml, new[] { LicenseKeyStore.Generate().PublicKey }, out failure));
        // Well-formed XML with nothing in it is refused as well.
        Assert.False(LicenseDocument.TryVerify("<License />", new[] { KeyMaterial.PublicKey }, out _));
        // Text that is not XML at all gets its own message, separate from the signature failure.
        Assert.False(LicenseDocument.TryVerify("not a license", new[] { KeyMaterial.PublicKey }, out failure));
        Assert.Equal("That text is not a LorleVel license file.", failure);
    }

    // The program's own licence entry: a licence signed by any key but the seller's, altered, or
    // no licence at all is refused, and nothing is saved for the next start.
    [Fact]
    public void Program_licence_entry_refuses_a_foreign_altered_or_empty_licence_and_saves_nothing()
    {
        // Saved returns the program's stored licence text, or a marker when no file exists, so
        // before and after can be compared whether or not a licence is installed.
        string Saved() => File.Exists(PrineZo.PrineZoLicense.LocalLicensePath) ? File.ReadAllText(PrineZo.PrineZoLicense.LocalLicensePath) : "(none)";
        string before = Saved();
        // Signed with the test key pair, which is not a key the program accepts.
        string foreign = LicenseDocument.Sign(Request(), KeyMaterial).Xml;

        // Four inputs: a foreign-signed licence, the same one altered, plain text, and only
        // spaces.
        foreach (string text in new[] { foreign, foreign.Replace("Grace Chapel", "Other Chapel"), "not a license", "  " })
        {
            var result = PrineZo.PrineZoLicense.TrySave(text);
            // Every refusal must come with a message a user can read.
            Assert.False(result.Ok, result.Message);
            Assert.False(string.IsNullOrWhiteSpace(result.Message));
        }
        // Nothing was written, created or removed by any of the refused attempts.
        Assert.Equal(before, Saved());
    }

    [Fact]
    public void License_request_rules_refuse_a_bad_date_email_or_support_number()
    {
        // The support date must be in year-month-day form; the day-first form is refused.
        Assert.Throws<InvalidOperationException>(() => LicenseDocument.Sign(new LicenseRequest { Church = "G", Email = "g@x", SupportThrough = "13/12/2027" }, KeyMaterial));
        // An email with no at sign is refused.
        Assert.Throws<InvalidOperationException>(() => LicenseDocument.Sign(new LicenseRequest { Church = "G", Email = "nobody", SupportThrough = "2027-12-13" }, KeyMaterial));
        // A church name of only spaces counts as missing.
        Assert.Throws<InvalidOperationException>(() => LicenseDocument.Sign(new LicenseRequest { Church = " ", Email = "g@x", SupportThrough = "2027-12-13" }, KeyMaterial));
        // A support number that is too short is refused instead of being replaced.
        Assert.Throws<InvalidOperationException>(() => LicenseDocument.Sign(new LicenseRequest { Church = "G", Email = "g@x", SupportThrough = "2027-12-13", SupportNumber = "SW-12" }, KeyMaterial));
        // A support number given in any pasted form is kept, normalized.
        Assert.Equal("SW-4827-9153", LicenseDocument.Sign(new LicenseRequest { Church = "G", Email = "g@x", SupportThrough = "2027-12-13", SupportNumber = "sw 4827 9153" }, KeyMaterial).SupportNumber);
    }

    [Fact]
    public void Signing_key_file_opens_only_with_its_key_and_backup_only_with_its_password()
    {
        // Unique temp folder; it is created by the write calls below, so cleanup checks that it
        // exists.
        var folder = Path.Combine(Path.GetTempPath(), "lic-key-" + Guid.NewGuid().ToString("N"));
        // Filled from the system random generator, giving a 32-byte file key.
        var key = new byte[32];
        using (var random = RandomNumberGenerator.Create())
        {
            random.GetBytes(key);
        }

        try
        {
            var path = Path.Combine(folder, "license.key");
            // The key material is written encrypted under the file key, and reading with the same
            // key returns the same public key.
            LicenseKeyStore.WriteEncrypted(path, KeyMaterial, key);
            Assert.Equal(KeyMaterial.PublicKey, LicenseKeyStore.ReadEncrypted(path, key).PublicKey);
            var otherKey = (byte[])key.Clone();
            // Flipping every bit of the first byte gives a key of the same length that differs,
            // which must not open the file.
            otherKey[0] ^= 0xFF;
            // ThrowsAny accepts any CryptographicException subtype, so the exact type of failure
            // is not pinned down.
            Assert.ThrowsAny<CryptographicException>(() => LicenseKeyStore.ReadEncrypted(path, otherKey));

            var backup = Path.Combine(folder, "license.bak");
            // The backup is protected by a password, not by the file key.
            LicenseKeyStore.WriteBackup(backup, KeyMaterial, "correct horse", 100_000);
            Assert.Equal(KeyMaterial.PrivateKey, LicenseKeyStore.ReadBackup(backup, "correct horse").PrivateKey);
            // A wrong password is reported as InvalidOperationException, not as a cryptographic
            // exception.
            Assert.Throws<InvalidOperationException>(() => LicenseKeyStore.ReadBackup(backup, "wrong"));
            // The same call with 1_000 in place of 100_000 is refused, so that last argument has a
            // lower bound between the two.
            Assert.Throws<InvalidOperationException>(() => LicenseKeyStore.WriteBackup(backup, KeyMaterial, "correct horse", 1_000));
            Assert.Throws<InvalidOperationException>(() => LicenseKeyStore.KeyFromSecret(Convert.ToBase64String(new byte[16])));
        }
        finally
        {
            // Guarded, because a failure before the first write would leave no folder to delete.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }

    /// <summary>
    /// Records each licence email and reports it sent, so the test can count mails and read the
    /// recipient.
    /// </summary>
    private sealed class SentMail : ILicenseMailer
    {
        public List<LicenseMailMessage> Messages { get; } = new();

        public System.Threading.Tasks.Task<LicenseMailSendResult> SendAsync(LicenseMailMessage message, System.Threading.CancellationToken cancellationToken)
        {
            Messages.Add(message);
            return System.Threading.Tasks.Task.FromResult(new LicenseMailSendResult(true, "sent", true));
        }
    }

    /// <summary>
    /// Discards every log line; the sale test checks outcomes, not logging.
    /// </summary>
    private sealed class NoLog : ILicenseLog
    {
        public void Info(string message) { }
        public void Expected(string message) { }
        public void Unexpected(string message, Exception? exception = null) { }
    }

    [Fact]
    public void License_sale_signs_records_sealed_and_mails_once_and_a_resend_mails_the_stored_copy()
    {
        // The register seals its stored fields under this master key, which is how the test checks
        // that no plain text is kept.
        var masterKey = new byte[32];
        masterKey[0] = 7;
        var store = new MemoryLicenseCustomerStore(masterKey);
        var mail = new SentMail();
        // The clock always returns Now, the same time the webhook header is signed with, so the
        // signature's age is zero.
        var service = new AppLicenseService(store, new MemoryAppLicenseSigner(KeyMaterial), mail, new NoLog(),
            new AppLicensePrices(), "ops@example.org", () => Now);
        // A paid checkout for the app licence product, with the church and contact in metadata and
        // the customer's email in customer details.
        var payload = "{\"id\":\"evt_9\",\"type\":\"checkout.session.completed\",\"data\":{\"object\":{\"id\":\"cs_9\",\"payment_status\":\"paid\","
            + "\"amount_total\":9900,\"currency\":\"usd\",\"customer_details\":{\"email\":\"office@grace.example\"},"
            + "\"metadata\":{\"product\":\"app-license\",\"church\":\"Grace Chapel\",\"contact\":\"Robin\"}}}}";
        // Sign builds a Stripe-style signature header over the exact payload text with the secret
        // and time.
        var header = StripeWebhooks.Sign(payload, Secret, Now);

        // The same event sent twice checks that a second delivery neither signs a new licence nor
        // mails again.
        var first = service.HandleCheckoutAsync(payload, header, Secret, default).GetAwaiter().GetResult();
        var again = service.HandleCheckoutAsync(payload, header, Secret, default).GetAwaiter().GetResult();

        Assert.True(first.Accepted, first.Detail);
        // The repeat is answered with a detail saying the licence already exists, found by order
        // id.
        Assert.Equal("Already issued.", again.Detail);
        var record = store.FindByOrder("cs_9")!;
        Assert.True(record.Emailed);
        // The stored licence file verifies under the test public key, so it is the signed document
        // itself.
        Assert.True(LicenseDocument.TryVerify(record.LicenseFile, new[] { KeyMaterial.PublicKey }, out var failure), failure);
        // The register holds the fields sealed, never as plain text.
        Assert.DoesNotContain("Grace Chapel", store.StoredCipher("cs_9"));
        // Exactly one mail after two deliveries, sent to the address from the checkout.
        Assert.Equal("office@grace.example", Assert.Single(mail.Messages).ToEmail);

        // Resend takes a support number and an email; with an empty email it still finds the
        // record, and mails the stored copy instead of signing again.
        var resent = service.ResendAsync(record.SupportNumber, "", default).GetAwaiter().GetResult();
        Assert.True(resent.Accepted, resent.Detail);
        Assert.Equal(2, mail.Messages.Count);
        // An unknown support number is refused even with an email given.
        var unknown = service.ResendAsync("SW-0000-0000", "nobody@example.org", default).GetAwaiter().GetResult();
        Assert.False(unknown.Accepted);
        // A checkout with a bad signature is refused before anything is signed.
        Assert.False(service.HandleCheckoutAsync(payload, header, "whsec_other", default).GetAwaiter().GetResult().Accepted);
    }

    // ---- Support numbers --------------------------------------------------------------------

    [Fact]
    public void Support_numbers_are_created_and_pasted_forms_normalized()
    {
        // Create returns a fresh support number in the canonical form.
        var created = SupportNumbers.Create();
        Assert.Matches("^SW-[0-9]{4}-[0-9]{4}$", created);
        // Lower case and spaces in place of dashes normalize back to the created number.
        Assert.Equal(created, SupportNumbers.Normalize(created.ToLowerInvariant().Replace('-', ' ')));
        // Eight bare digits are enough; the prefix and dashes are added.
        Assert.Equal("SW-4827-9153", SupportNumbers.Normalize("48279153"));
        // Seven digits return null rather than a padded number.
        Assert.Null(SupportNumbers.Normalize("SW-4827-915"));
        // A prefix other than SW is refused.
        Assert.Null(SupportNumbers.Normalize("XX-4827-9153"));
        // A letter among the digits is refused.
        Assert.Null(SupportNumbers.Normalize("SW-4827-91A3"));
    }

    // ---- Tithe.ly ---------------------------------------------------------------------------

    private static readonly TithelyPersonRef[] People =
    {
        new TithelyPersonRef { PersonId = 1, FirstName = "Ann", LastName = "Lee", Email = "ann@example.org" },
    };

    /// <summary>
    /// The fund named General is the one gifts with an unknown fund fall back to.
    /// </summary>
    private static readonly TithelyFundRef[] Funds =
    {
        new TithelyFundRef { FundId = 10, Name = "General" },
        new TithelyFundRef { FundId = 11, Name = "Building" },
    };

    /// <summary>
    /// Builds a charge with defaults for a matched donor, a known fund and a charged status, so
    /// each case changes only the field it is about.
    /// </summary>
    private static TithelyCharge Gift(string id, string status = "charged", decimal amount = 25m, string fund = "General", string email = "ann@example.org")
        => new TithelyCharge { ChargeId = id, Status = status, Amount = amount, GiftDate = new DateTime(2026, 12, 6), FundName = fund, Email = email, DonorName = "" };

    [Fact]
    public void Tithely_plan_imports_new_gifts_once_and_reverses_earlier_imports()
    {
        // The arguments are the pulled charges, the people, the ids already stored, an empty
        // second id list and the funds; ch_0 is listed as stored.
        var plan = TithelySyncPlanner.Plan(
            new[] { Gift("ch_1"), Gift("ch_1"), Gift("ch_2", fund: "Building Fund"), Gift("ch_0", status: "refunded"), Gift("ch_9", status: "voided") },
            People, new[] { "ch_0" }, Array.Empty<string>(), Funds);

        Assert.Equal(string.Empty, plan.Error);
        // The duplicate ch_1 is imported once and order is kept; the refunded and voided charges
        // are not imports.
        Assert.Equal(new[] { "ch_1", "ch_2" }, plan.Imports.Select(i => i.Charge.ChargeId));
        // Both gifts match the one person through the donor's email.
        Assert.All(plan.Imports, i => Assert.Equal(1, i.PersonId));
        // The fund name Building Fund resolves to the Building fund's id, so the match is not
        // exact-text only.
        Assert.Equal(11, plan.Imports[1].FundId);
        // ch_0 was stored and is now refunded, so it becomes a reversal rather than being skipped.
        var reversal = Assert.Single(plan.Reversals);
        Assert.Equal("ch_0", reversal.ChargeId);
        Assert.Equal("Refunded", reversal.GiftStatus);
        // The second ch_1 and the void of a gift never imported are skipped.
        Assert.Equal(2, plan.Skipped);

        // The same pull again, with its gifts now stored, imports nothing.
        var again = TithelySyncPlanner.Plan(new[] { Gift("ch_1"), Gift("ch_2") }, People, new[] { "CH_1", "ch_2" }, Array.Empty<string>(), Funds);
        // CH_1 in the stored list still matches ch_1, so stored ids are compared without regard to
        // case.
        Assert.Empty(again.Imports);
    }

    [Fact]
    public void Tithely_plan_flags_unknown_funds_and_donors_and_stops_without_a_general_fund()
    {
        // Two gifts with no id but the same details, and one with a zero amount.
        var plan = TithelySyncPlanner.Plan(
            new[] { Gift("", fund: "Missions", email: "who@example.org"), Gift("", fund: "Missions", email: "who@example.org"), Gift("ch_3", amount: 0m) },
            People, Array.Empty<string>(), Array.Empty<string>(), Funds);

        // Only one gift survives: the second no-id gift repeats the first, and the zero-amount
        // gift is dropped.
        var import = Assert.Single(plan.Imports);
        // No transaction id: the fingerprint is the duplicate key and is kept with the gift.
        Assert.NotEqual(string.Empty, import.Fingerprint);
        // A fund name not found is flagged and booked to General, whose id is 10.
        Assert.True(import.UnknownFund);
        Assert.Equal(10, import.FundId);
        // No person has this email, so the gift is unmatched and the email is used as the giver
        // name because the donor name is empty.
        Assert.Null(import.PersonId);
        Assert.Equal("who@example.org", import.GiverName);
        Assert.Equal(1, plan.Unmatched);
        Assert.Equal(1, plan.UnknownFunds);
        // The repeated no-id gift and the zero-amount gift make up the two skipped.
        Assert.Equal(2, plan.Skipped);

        // Only the Building fund exists, so there is nowhere to book an unknown fund.
        var noGeneral = TithelySyncPlanner.Plan(new[] { Gift("ch_4", fund: "Missions") }, People,
            Array.Empty<string>(), Array.Empty<string>(), new[] { new TithelyFundRef { FundId = 11, Name = "Building" } });
        // The plan stops with no imports at all rather than importing the gifts that do match a
        // fund.
        Assert.Empty(noGeneral.Imports);
        Assert.Equal("Add a General fund before syncing Tithe.ly gifts.", noGeneral.Error);
    }

    [Fact]
    public void Tithely_schedule_windows_follow_eastern_time()
    {
        // 07:05 UTC in December is 02:05 Eastern standard time; in July it is 03:05 daylight time.
        Assert.True(TithelySchedule.IsTimerWindow(new DateTimeOffset(2026, 12, 13, 7, 5, 0, TimeSpan.Zero)));
        // The same instant is inside the timer window but not the fallback window.
        Assert.False(TithelySchedule.IsFallbackWindow(new DateTimeOffset(2026, 12, 13, 7, 5, 0, TimeSpan.Zero)));
        // In summer the same UTC time is an hour later in Eastern time and falls outside the
        // window; one hour earlier in UTC falls inside it.
        Assert.False(TithelySchedule.IsTimerWindow(new DateTimeOffset(2026, 7, 13, 7, 5, 0, TimeSpan.Zero)));
        Assert.True(TithelySchedule.IsTimerWindow(new DateTimeOffset(2026, 7, 13, 6, 5, 0, TimeSpan.Zero)));
        // Ten minutes after the timer case is inside the fallback window, and fifteen minutes
        // after is not.
        Assert.True(TithelySchedule.IsFallbackWindow(new DateTimeOffset(2026, 12, 13, 7, 15, 0, TimeSpan.Zero)));
        Assert.False(TithelySchedule.IsFallbackWindow(new DateTimeOffset(2026, 12, 13, 7, 20, 0, TimeSpan.Zero)));
        // Early morning in UTC is still the previous evening in Eastern time, so the date returned
        // is the day before the UTC date.
        Assert.Equal("2026-03-01", TithelySchedule.EasternDate(new DateTimeOffset(2026, 3, 2, 1, 30, 0, TimeSpan.Zero)));
        // Only the first combination asks for an admin notice: the same first argument with true,
        // or a larger first argument with false, do not.
        Assert.True(TithelySchedule.ShouldNotifyAdmin(2, false));
        Assert.False(TithelySchedule.ShouldNotifyAdmin(2, true));
        Assert.False(TithelySchedule.ShouldNotifyAdmin(3, false));
    }

    // ---- Stripe webhooks --------------------------------------------------------------------

    private static readonly DateTime Now = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Shared by the sale test and every webhook test, both for signing and for checking.
    /// </summary>
    private const string Secret = "whsec_test";

    [Fact]
    public void Stripe_webhook_signed_paid_invoice_becomes_an_active_paid_update()
    {
        // A hosting invoice paid for a nonzero amount, naming its church in metadata.
        var payload = "{\"id\":\"evt_1\",\"type\":\"invoice.paid\",\"data\":{\"object\":{\"customer\":\"cus_1\",\"subscription\":\"sub_1\",\"amount_paid\":6000,\"metadata\":{\"church_id\":\"c1\",\"product\":\"hosting\"}}}}";

        // Decide checks the signature header, parses the event and turns it into an update without
        // touching any record.
        var decision = StripeWebhooks.Decide(payload, StripeWebhooks.Sign(payload, Secret, Now), Secret, Now);

        Assert.True(decision.Accepted, decision.Rejection);
        Assert.Equal("c1", decision.Update!.ChurchId);
        Assert.Equal("sub_1", decision.Update.SubscriptionId);
        Assert.Equal(HostedSubscriptionStatus.Active, decision.Update.Status);
        // A positive amount paid marks the church as having paid.
        Assert.True(decision.Update.MarkPaid);
        // The event id is kept so a store can refuse the same event twice.
        Assert.Equal("evt_1", decision.Update.EventId);

        // A church that lapsed three days ago and was already locked read-only.
        var church = new ChurchRecord { Id = "c1", Status = HostedSubscriptionStatus.PastDue, LapsedAtUtc = Now.AddDays(-3), ReadOnlyApplied = true };
        // Apply writes the update onto the record using the given time.
        StripeWebhooks.Apply(church, decision.Update, Now);
        Assert.Equal(HostedSubscriptionStatus.Active, church.Status);
        Assert.True(church.HasPaid);
        // Becoming active again clears the lapse time and the read-only mark, so retention counts
        // from a new lapse if one comes.
        Assert.Null(church.LapsedAtUtc);
        Assert.False(church.ReadOnlyApplied);
    }

    [Fact]
    public void Stripe_webhook_refuses_bad_signatures_stale_times_and_a_missing_secret()
    {
        // A payload with no data object is enough, since each case fails before the body is used.
        const string payload = "{\"id\":\"evt_2\",\"type\":\"invoice.payment_failed\"}";
        var header = StripeWebhooks.Sign(payload, Secret, Now);

        // A secret of only spaces counts as missing and is reported first.
        Assert.Equal("Webhook secret is not configured.", StripeWebhooks.Decide(payload, header, " ", Now).Rejection);
        // One trailing space in the body changes the signed bytes.
        Assert.Equal("Stripe signature does not match.", StripeWebhooks.Decide(payload + " ", header, Secret, Now).Rejection);
        Assert.Equal("Stripe signature does not match.", StripeWebhooks.Decide(payload, header, "whsec_other", Now).Rejection);
        // Six minutes after signing is past the allowed age, so the window is shorter than six
        // minutes.
        Assert.Equal("Stripe signature is outside the allowed time.", StripeWebhooks.Decide(payload, header, Secret, Now.AddMinutes(6)).Rejection);
        // A header with a signature but no timestamp part is incomplete.
        Assert.Equal("Stripe signature is not complete.", StripeWebhooks.Decide(payload, "v1=abc", Secret, Now).Rejection);
        Assert.Equal("Stripe signature is missing.", StripeWebhooks.Decide(payload, "", Secret, Now).Rejection);
        // A correct signature over text that is not JSON is refused too.
        Assert.Equal("Webhook body is not JSON.", StripeWebhooks.Decide("not json", StripeWebhooks.Sign("not json", Secret, Now), Secret, Now).Rejection);
        // A signed event type that is not used is accepted with no update.
        var other = "{\"id\":\"evt_3\",\"type\":\"charge.updated\",\"data\":{\"object\":{}}}";
        // An event type with no handler is accepted, so the sender does not retry it, but produces
        // no update.
        var ignored = StripeWebhooks.Decide(other, StripeWebhooks.Sign(other, Secret, Now), Secret, Now);
        Assert.True(ignored.Accepted);
        Assert.Null(ignored.Update);
    }

    [Fact]
    public void Stripe_webhook_lapse_keeps_its_first_time_and_a_zero_invoice_marks_nothing_paid()
    {
        // Starts active and paid, to watch the lapse time as status falls away.
        var church = new ChurchRecord { Id = "c1", Status = HostedSubscriptionStatus.Active, HasPaid = true };
        StripeWebhooks.Apply(church, new SubscriptionUpdate("c1", "", "", HostedSubscriptionStatus.PastDue, false), Now);
        // Five days later the church is canceled, but the lapse time stays at the first lapse, so
        // retention is counted from when payment first failed.
        StripeWebhooks.Apply(church, new SubscriptionUpdate("c1", "", "", HostedSubscriptionStatus.Canceled, false), Now.AddDays(5));
        Assert.Equal(HostedSubscriptionStatus.Canceled, church.Status);
        Assert.Equal(Now, church.LapsedAtUtc);

        var trial = new ChurchRecord { Id = "c2", Status = HostedSubscriptionStatus.Trialing };
        // A null status leaves the status unchanged, and a zero-amount invoice does not mark the
        // church paid.
        StripeWebhooks.Apply(trial, new SubscriptionUpdate("c2", "", "", null, false) { ZeroAmount = true }, Now);
        Assert.False(trial.HasPaid);
        Assert.Equal(HostedSubscriptionStatus.Trialing, trial.Status);
    }

    // ---- Hosted restic snapshots and presentation-package keys --------------------------------

    [Fact]
    public void Restic_path_belongs_only_to_the_church_whose_whole_folder_it_names()
    {
        // The id is trimmed before the tag is built.
        Assert.Equal("church-12", ResticChurchScope.TagFor(" 12 "));
        // Both slash styles are accepted, with the church folder as a whole path segment.
        Assert.True(ResticChurchScope.PathBelongsToChurch("/srv/restic/church-12/db.sql", "12"));
        Assert.True(ResticChurchScope.PathBelongsToChurch(@"C:\copies\church-12\website.zip", "12"));
        // Another church whose id only starts the same, a climb out with "..", and a blank id.
        Assert.False(ResticChurchScope.PathBelongsToChurch("/srv/restic/church-123/db.sql", "12"));
        // The path is judged after resolving the dot-dot segment, which leaves the church folder.
        Assert.False(ResticChurchScope.PathBelongsToChurch("/srv/restic/church-12/../church-13/db.sql", "12"));
        // A blank id never owns a path, even one whose folder name has nothing after the dash.
        Assert.False(ResticChurchScope.PathBelongsToChurch("/srv/restic/church-/db.sql", " "));
    }

    [Fact]
    public void Presentation_packages_use_the_paired_key_before_the_registered_one()
    {
        // An id of spaces with no registered key has no key at all.
        Assert.False(PresentationPackageAccessRules.HasPackageApiKey(" ", null));
        // The registered key alone is enough.
        Assert.True(PresentationPackageAccessRules.HasPackageApiKey("", "reg-key"));
        Assert.Equal("paired-key", PresentationPackageAccessRules.ChooseApiKey("paired-key", "reg-key"));
        // A paired key of only spaces counts as absent, so the registered key is chosen.
        Assert.Equal("reg-key", PresentationPackageAccessRules.ChooseApiKey("  ", "reg-key"));
    }

    // ---- Hosted services as examples/HostedServices joins them --------------------------------

    // The church register, its database server and Stripe's subscription API (which answers
    // "unpaid"), in memory; each server step is noted.
    private sealed class HostedChurches : IChurchStore, IChurchDatabaseAdmin, IRestoreStore, IStripeSubscriptionLookup
    {
        /// <summary>
        /// The church register, keyed by church id; Save replaces any record with the same id.
        /// </summary>
        public Dictionary<string, ChurchRecord> Churches { get; } = new();
        /// <summary>
        /// Each database server step in the order called, so tests can check what ran and in what
        /// order.
        /// </summary>
        public List<string> Done { get; } = new();

        public void Save(ChurchRecord church) => Churches[church.Id] = church;
        public ChurchRecord? FindById(string id) => Churches.TryGetValue(id, out var church) ? church : null;
        public ChurchRecord? FindByApiKeyHash(string hash) => null;
        public ChurchRecord? FindBySignupTokenHash(string hash) => null;
        /// <summary>
        /// Lookups by Stripe customer or subscription scan the register and return the first match.
        /// </summary>
        public ChurchRecord? FindByStripeCustomer(string customerId) => Churches.Values.FirstOrDefault(c => c.StripeCustomerId == customerId);
        public ChurchRecord? FindByStripeSubscription(string subscriptionId) => Churches.Values.FirstOrDefault(c => c.StripeSubscriptionId == subscriptionId);
        public IReadOnlyList<ChurchRecord> List() => Churches.Values.ToList();

        /// <summary>
        /// Records the step and finishes at once, so every server call below is synchronous in
        /// effect.
        /// </summary>
        private System.Threading.Tasks.Task Note(string step) { Done.Add(step); return System.Threading.Tasks.Task.CompletedTask; }
        public System.Threading.Tasks.Task ProvisionAsync(string database, string user, string password, string websiteUser, string websitePassword, System.Threading.CancellationToken cancellationToken) => Note("provision " + database);
        public System.Threading.Tasks.Task ApplyWebsiteGrantsAsync(string database, string websiteUser, System.Threading.CancellationToken cancellationToken) => Note("website grants " + database);
        public System.Threading.Tasks.Task SetReadOnlyAsync(string database, string user, string websiteUser, System.Threading.CancellationToken cancellationToken) => Note("read-only " + database);
        public System.Threading.Tasks.Task RestoreWriteAsync(string database, string user, string websiteUser, System.Threading.CancellationToken cancellationToken) => Note("write " + database);
        public System.Threading.Tasks.Task DropDatabaseAsync(string database, System.Threading.CancellationToken cancellationToken) => Note("drop " + database);
        public System.Threading.Tasks.Task DropUsersAsync(string user, string websiteUser, System.Threading.CancellationToken cancellationToken) => Note("drop users " + user);
        /// <summary>
        /// Steps the tests here never reach throw, so an unexpected call fails the test.
        /// </summary>
        public System.Threading.Tasks.Task<string> RestoreIntoNewDatabaseAsync(string churchId, string user, string websiteUser, Stream sql, DateTime utcNow, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
        public System.Threading.Tasks.Task VerifyAsync(string database, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
        public System.Threading.Tasks.Task GrantUserAsync(string database, string user, string password, System.Threading.CancellationToken cancellationToken) => Note("grant " + user);
        public System.Threading.Tasks.Task<byte[]> ExportAsync(string database, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
        /// <summary>
        /// Restore jobs are accepted and never kept, and none are ever found or listed.
        /// </summary>
        public void Save(RestoreJob job) { }
        public RestoreJob? Find(string churchId, string restoreId) => null;
        public IReadOnlyList<RestoreJob> ListRetaining() => Array.Empty<RestoreJob>();
        /// <summary>
        /// Every subscription looked up is reported unpaid and as belonging to church c7 with the
        /// hosting product.
        /// </summary>
        public System.Threading.Tasks.Task<StripeSubscriptionSnapshot?> TryGetAsync(string subscriptionId, System.Threading.CancellationToken cancellationToken)
            => System.Threading.Tasks.Task.FromResult<StripeSubscriptionSnapshot?>(new StripeSubscriptionSnapshot(subscriptionId, "", "unpaid", "c7", "hosting", "", null));
    }

    [Fact]
    public void Hosting_checkout_webhook_provisions_the_church_and_an_unpaid_lapse_is_locked_then_deleted_by_retention()
    {
        // The church exists before checkout with its subscription id but is not yet provisioned.
        var host = new HostedChurches();
        host.Save(new ChurchRecord { Id = "c7", Email = "office@grace.example", StripeSubscriptionId = "sub_7" });
        // The same in-memory object serves as the register, the database server, the restore store
        // and the subscription lookup.
        var webhooks = new SubscriptionWebhookService(host, new ProvisioningService(host, host, new byte[32]), () => Now, host, host, new MemoryStripeEventStore());
        // Always signs with the real secret but verifies against the secret passed in, so a wrong
        // secret tests the check and not the signing.
        WebhookHandleResult Send(string payload, string secret) => webhooks.HandleDetailedAsync(payload, StripeWebhooks.Sign(payload, Secret, Now), secret, default).GetAwaiter().GetResult();
        // Runs retention with the clock moved the given number of days past Now.
        RetentionReport RetainOn(int days) => new RetentionService(host, host, host, () => Now.AddDays(days)).ApplyAsync(default).GetAwaiter().GetResult();
        const string checkout = "{\"id\":\"evt_7\",\"type\":\"checkout.session.completed\",\"data\":{\"object\":{\"subscription\":\"sub_7\",\"metadata\":{\"church_id\":\"c7\",\"product\":\"hosting\"}}}}";

        // With the wrong secret the checkout is refused and no server step runs.
        Assert.False(Send(checkout, "whsec_other").Accepted);
        Assert.Empty(host.Done);
        Assert.True(Send(checkout, Secret).Accepted);
        // The event store remembers evt_7, so a second delivery is ignored and the church is not
        // provisioned twice.
        Assert.Equal("Ignored. This Stripe event was already applied.", Send(checkout, Secret).Detail);
        var church = host.FindById("c7")!;
        Assert.True(church.Provisioned);
        // Exactly one server step, the provisioning of the database named on the record.
        Assert.Single(host.Done, "provision " + church.DatabaseName);

        // The failed invoice names only its subscription: Stripe's API says whose it is.
        Assert.True(Send("{\"id\":\"evt_8\",\"type\":\"invoice.payment_failed\",\"data\":{\"object\":{\"subscription\":\"sub_7\"}}}", Secret).Accepted);
        // The invoice named only the subscription; the lookup tied it to c7, and the church is now
        // past due with its lapse time set to Now.
        Assert.Equal(HostedSubscriptionStatus.PastDue, church.Status);
        // Twenty-nine days after the lapse nothing is locked; at thirty days the database is made
        // read-only.
        Assert.Equal(0, RetainOn(29).ReadOnly);
        Assert.Equal(1, RetainOn(30).ReadOnly);
        Assert.True(church.ReadOnlyApplied);
        // At eighty-nine days nothing is deleted; at ninety days the church is deleted.
        Assert.Equal(0, RetainOn(89).Deleted);
        Assert.Equal(1, RetainOn(90).Deleted);
        Assert.Equal(HostedSubscriptionStatus.Deleted, church.Status);
        // The last three steps are the lock, then dropping the database, then dropping its users,
        // in that order.
        Assert.Equal(new[] { "read-only " + church.DatabaseName, "drop " + church.DatabaseName, "drop users " + church.DatabaseUser }, host.Done.Skip(host.Done.Count - 3));
    }

    // A church database's form queue and the notification senders, in memory.
    private sealed class CloudChurch : ICloudChurchDatabase, ICloudMailbox, ICloudTransport
    {
        /// <summary>
        /// Queued form rows; each carries a JSON payload whose dispatch state the cycle reads and
        /// changes.
        /// </summary>
        public List<CloudPendingSend> Rows { get; } = new();
        /// <summary>
        /// The identity of every queued form, used to tell whether a mailbox message was already
        /// queued.
        /// </summary>
        public List<string> Identities { get; } = new();
        /// <summary>
        /// Each message passed to the transport, prefixed with its kind, so tests can count sends
        /// and check their text.
        /// </summary>
        public List<string> Sent { get; } = new();
        /// <summary>
        /// What the mailbox returns on each read; the same messages come back every pass.
        /// </summary>
        public CloudMailboxMessage[] Mail { get; set; } = Array.Empty<CloudMailboxMessage>();

        public System.Threading.Tasks.Task ClaimWatcherAsync(DateTime utcNow, System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.CompletedTask;
        public System.Threading.Tasks.Task<bool> AlreadyQueuedAsync(string identity, System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.FromResult(Identities.Contains(identity));
        public System.Threading.Tasks.Task QueueFormAsync(string kind, string identity, string subject, string title, string body, string submitter, string payloadJson, int prayerId, System.Threading.CancellationToken cancellationToken)
        {
            Identities.Add(identity);
            // Ids count up from 1 in queue order.
            Rows.Add(new CloudPendingSend { Id = Rows.Count + 1, PayloadJson = payloadJson });
            return System.Threading.Tasks.Task.CompletedTask;
        }
        public System.Threading.Tasks.Task<int> QueuePrayerAsync(string firstName, string lastName, string email, string phone, string summary, string full, bool slides, bool staffOnly, System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.FromResult(1);
        public System.Threading.Tasks.Task<IReadOnlyList<CloudPendingSend>> PendingSendsAsync(System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.FromResult<IReadOnlyList<CloudPendingSend>>(Rows.ToList());
        /// <summary>
        /// Moves a row to the new dispatch state only if it is still in the expected one, so two
        /// passes cannot both claim the same row.
        /// </summary>
        public System.Threading.Tasks.Task<bool> TryMarkDispatchAsync(int id, string fromState, string toState, System.Threading.CancellationToken cancellationToken)
        {
            var row = Rows.Single(r => r.Id == id);
            var payload = CloudNoticePayload.FromJson(row.PayloadJson);
            if (payload.CloudDispatch != fromState) return System.Threading.Tasks.Task.FromResult(false);
            payload.CloudDispatch = toState;
            row.PayloadJson = payload.ToJson();
            return System.Threading.Tasks.Task.FromResult(true);
        }
        /// <summary>
        /// Whatever the groups, the audience is one email address and one SMS number.
        /// </summary>
        public System.Threading.Tasks.Task<CloudAudience> AudienceAsync(IReadOnlyList<string> groups, System.Threading.CancellationToken cancellationToken)
        {
            var audience = new CloudAudience();
            audience.Emails.Add("ann@grace.example");
            audience.Sms.Add("+15550101");
            return System.Threading.Tasks.Task.FromResult(audience);
        }
        public System.Threading.Tasks.Task<IReadOnlyList<CloudMailboxMessage>> ReadAsync(CloudProviderSecrets secrets, System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.FromResult<IReadOnlyList<CloudMailboxMessage>>(Mail);
        /// <summary>
        /// Every send succeeds and is recorded with its request body.
        /// </summary>
        public System.Threading.Tasks.Task<bool> SendEmailAsync(CloudEmailRequest request, System.Threading.CancellationToken cancellationToken) { Sent.Add("email " + request.Json); return System.Threading.Tasks.Task.FromResult(true); }
        public System.Threading.Tasks.Task<bool> SendSmsAsync(CloudTwilioRequest request, System.Threading.CancellationToken cancellationToken) { Sent.Add("sms " + request.Form); return System.Threading.Tasks.Task.FromResult(true); }
        public System.Threading.Tasks.Task<bool> SendVoiceAsync(CloudTwilioRequest request, System.Threading.CancellationToken cancellationToken) { Sent.Add("voice " + request.Form); return System.Threading.Tasks.Task.FromResult(true); }
    }

    [Fact]
    public void Cloud_notification_cycle_queues_each_mail_once_and_sends_only_an_approved_request_with_the_right_pin()
    {
        var church = new CloudChurch();
        // Builds a mailbox message with the notification subject and a body laid out as labelled
        // lines: requestor, PIN, groups and message text.
        CloudMailboxMessage Notice(string id, string pin, string text) => new CloudMailboxMessage
        {
            MessageId = id, Date = Now, Subject = CloudNotificationMail.NotificationSubject,
            TextBody = "Requestor:\nRobin\nPin:\n" + pin + "\nGroups to send notifications to:\nPrayer Chain\nMessage Text:\n" + text,
        };
        // Two notices, one carrying the configured PIN and one carrying a different PIN.
        church.Mail = new[] { Notice("<n1>", "4321", "Closed for snow."), Notice("<n2>", "1111", "Wrong PIN.") };
        var secrets = new CloudProviderSecrets
        {
            BrevoApiKey = "k", SenderEmail = "office@grace.example", SenderName = "Grace", TwilioAccountSid = "AC1", TwilioAuthToken = "t",
            TwilioFrom = "+15550100", MailboxHost = "mail", MailboxUser = "forms@grace.example", MailboxPassword = "p", NotificationPin = "4321",
        };
        // The same object plays the church database, the mailbox and the transport.
        CloudNotificationPass Run(CloudProviderSecrets keys) => CloudNotificationCycle.RunAsync(keys, church, church, church, Now, default).GetAwaiter().GetResult();

        // The first pass queues both messages for approval and sends nothing, since neither is
        // approved yet.
        var first = Run(secrets);
        Assert.Equal(2, first.Queued);
        Assert.Equal(0, first.Sent);
        // Staff approve both in the approval queue, which marks them for the cloud to send.
        foreach (var row in church.Rows)
        {
            var payload = CloudNoticePayload.FromJson(row.PayloadJson);
            payload.CloudDispatch = CloudNoticePayload.Pending;
            row.PayloadJson = payload.ToJson();
        }
        // The mail is read again but both identities are already queued, so nothing new is queued.
        var second = Run(secrets);
        Assert.Equal(0, second.Queued);
        // Only the request with the right PIN is sent, once by email and once by SMS, so two
        // transport sends both carry the snow text.
        Assert.Equal(1, second.Sent);
        Assert.Equal(2, church.Sent.Count);
        Assert.All(church.Sent, s => Assert.Contains("snow", s));
        // The sent request is no longer pending, so a third pass sends nothing.
        Assert.Equal(0, Run(secrets).Sent);
        // Empty secrets stop the cycle with an error before any mail is read.
        Assert.Equal("Notification keys are incomplete.", Run(new CloudProviderSecrets()).Error);
    }

    // A transport whose first e-mail send throws, as on a network error.
    private sealed class FirstEmailThrows : ICloudTransport
    {
        /// <summary>
        /// Every call after the first email is passed to the wrapped transport.
        /// </summary>
        private readonly ICloudTransport _inner;
        private bool _thrown;
        public FirstEmailThrows(ICloudTransport inner) => _inner = inner;
        public System.Threading.Tasks.Task<bool> SendEmailAsync(CloudEmailRequest request, System.Threading.CancellationToken cancellationToken)
        {
            // Throws only once, on the very first email; the flag makes every later email go
            // through.
            if (!_thrown) { _thrown = true; throw new IOException("The network is down."); }
            return _inner.SendEmailAsync(request, cancellationToken);
        }
        public System.Threading.Tasks.Task<bool> SendSmsAsync(CloudTwilioRequest request, System.Threading.CancellationToken cancellationToken) => _inner.SendSmsAsync(request, cancellationToken);
        public System.Threading.Tasks.Task<bool> SendVoiceAsync(CloudTwilioRequest request, System.Threading.CancellationToken cancellationToken) => _inner.SendVoiceAsync(request, cancellationToken);
    }

    // A send that throws puts its request back for the next pass; the other approved request is
    // still sent.
    [Fact]
    public void Cloud_notification_cycle_puts_a_request_whose_send_throws_back_to_pending_and_sends_the_rest()
    {
        var church = new CloudChurch();
        foreach (var text in new[] { "Closed for snow.", "Choir at six." })
        {
            // Already approved with a valid PIN and pending dispatch, so the first pass sends them
            // without any mailbox step.
            var payload = new CloudNoticePayload { PinOk = true, CloudDispatch = CloudNoticePayload.Pending, Groups = { "Prayer Chain" }, MessageText = text };
            church.Rows.Add(new CloudPendingSend { Id = church.Rows.Count + 1, PayloadJson = payload.ToJson() });
        }
        var secrets = new CloudProviderSecrets
        {
            BrevoApiKey = "k", SenderEmail = "office@grace.example", SenderName = "Grace", TwilioAccountSid = "AC1", TwilioAuthToken = "t",
            TwilioFrom = "+15550100", MailboxHost = "mail", MailboxUser = "forms@grace.example", MailboxPassword = "p", NotificationPin = "4321",
        };
        // Wraps the church, so later sends still reach its record of sent messages.
        var transport = new FirstEmailThrows(church);
        CloudNotificationPass Run() => CloudNotificationCycle.RunAsync(secrets, church, church, transport, Now, default).GetAwaiter().GetResult();

        // The first request's email throws, so one request is sent in this pass.
        Assert.Equal(1, Run().Sent);
        // The request whose send threw is back in the pending state, not marked sent or left
        // claimed.
        Assert.Equal(CloudNoticePayload.Pending, CloudNoticePayload.FromJson(church.Rows[0].PayloadJson).CloudDispatch);
        // The next pass sends the request that was put back.
        Assert.Equal(1, Run().Sent);
        // After the second pass both requests are marked sent.
        Assert.All(church.Rows, row => Assert.Equal(CloudNoticePayload.Sent, CloudNoticePayload.FromJson(row.PayloadJson).CloudDispatch));
    }

    // ---- SymeVo: the database on this PC -----------------------------------------------------

    [Fact]
    public void SymeVo_ships_a_complete_download_pin_and_finds_this_machines_running_mariadb_as_its_database_service()
    {
        // Walks up from the test assembly's folder until a folder holding SymeVo is found, so the
        // test works from any build output depth.
        var root = new DirectoryInfo(Path.GetDirectoryName(typeof(LicensingHostedTests).Assembly.Location)!);
        while (root != null && !Directory.Exists(Path.Combine(root.FullName, "SymeVo"))) root = root.Parent;
        var pinPath = Path.Combine(root!.FullName, "SymeVo", PrineZo.MariaDbPin.FileName);
        // The shipped pin file must load and have all its fields.
        Assert.True(PrineZo.MariaDbPin.Load(pinPath).IsComplete());
        // A pin pointing anywhere but the MariaDB archive is refused.
        var other = Path.Combine(Path.GetTempPath(), "lic-pin-" + Guid.NewGuid().ToString("N") + ".json");
        // The copy differs only in the download host, which must be refused with
        // InvalidDataException.
        File.WriteAllText(other, File.ReadAllText(pinPath).Replace("https://archive.mariadb.org/", "https://example.org/"));
        try { Assert.Throws<InvalidDataException>(() => PrineZo.MariaDbPin.Load(other)); }
        finally { File.Delete(other); }

        // LocalDatabaseSetup and its methods are not public, so they are reached through
        // reflection.
        var setup = typeof(PrineZo.MariaDbPin).Assembly.GetType("PrineZo.LocalDatabaseSetup")!;
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // Asks the setup code which service on this machine it takes to be the database.
        var service = (string)setup.GetMethod("FindDatabaseServiceName", flags)!.Invoke(null, null)!;
        Assert.True(PrineZo.LocalDatabaseChoice.IsDatabaseServiceName(service));
        Action<int, string> report = (percent, text) => { };
        // Waiting on the found service succeeds; the report callback ignores progress.
        Assert.True((bool)setup.GetMethod("WaitForService", flags)!.Invoke(null, new object[] { service, report })!);
        // A service name that does not exist returns false instead of throwing.
        Assert.False((bool)setup.GetMethod("WaitForService", flags)!.Invoke(null, new object[] { "no-such-database", report })!);
    }
}

// Tests on this machine's MariaDB: the database a test points the program at and the member-field
// hooks are process-wide, so these run alone, one after another.
[CollectionDefinition("Church database", DisableParallelization = true)]
public class ChurchDatabaseCollection { }

// Member-field encryption as the program installs it at start (MemberFieldHarmony.Install); the
// hooks are taken off again after each test.
[Collection("Church database")]
public class MemberFieldDatabaseTests
{
    [Fact]
    public void Protected_member_fields_are_stored_sealed_in_mariadb_and_found_by_name_only_after_the_recovery_key_is_saved()
    {
        // Each test body gets the connection string, database name, keys and a recovery file path
        // that does not yet exist.
        WithProtectedDatabase((connection, database, keys, recovery) =>
        {
            // Until the recovery key is saved, nothing is written.
            var refused = Assert.ThrowsAny<Exception>(() => Exec(connection, "INSERT INTO people (LastName) VALUES ('Marlowe')"));
            // The refusal may come wrapped, so the message and the inner message are searched
            // together.
            Assert.Contains("recovery key", refused.Message + refused.InnerException?.Message);

            // Saving the recovery key is what allows member values to be written.
            Assert.True(MemberFieldKeyStore.TrySaveRecovery(database, recovery, keys));
            Insert(connection, "Marlowe", "helen@example.org");
            Insert(connection, "Okafor", "ben@example.org");

            using var db = new MySqlConnector.MySqlConnection(connection);
            db.Open();
            // SuppressDecrypt turns off decryption on read for this flow, so the raw stored text
            // is visible.
            MemberFieldSession.SuppressDecrypt.Value = true;
            try
            {
                foreach (string column in new[] { "LastName", "Email" })
                {
                    // The first row is the one holding the first surname, so part of it can be
                    // searched for in the stored text.
                    string stored = Convert.ToString(new MySqlConnector.MySqlCommand("SELECT " + column + " FROM people ORDER BY PersonId LIMIT 1", db).ExecuteScalar())!;
                    Assert.True(MemberFieldCipher.IsEnvelope(stored), column);
                    // Part of the surname must not appear in the stored text of either column.
                    Assert.DoesNotContain("arlowe", stored);
                }
            }
            finally { MemberFieldSession.SuppressDecrypt.Value = false; }

            // The name is looked up through its blind index, in any case.
            var find = new MySqlConnector.MySqlCommand("SELECT PersonId FROM people WHERE LastName = @name", db);
            // A lower-case name finds the row written in mixed case, through the blind index on
            // LastName.
            find.Parameters.AddWithValue("@name", "okafor");
            Assert.Equal(2, Convert.ToInt32(find.ExecuteScalar()));
        });
    }

    // The keys Prepare sets must reach the reader the caller gets back, sync and async alike.
    [Fact]
    public void Protected_member_fields_are_read_back_plain()
    {
        // Writes one row and reads it back three ways: a synchronous reader, MemberFieldRead.Text
        // and an asynchronous reader.
        WithProtectedDatabase((connection, database, keys, recovery) =>
        {
            Assert.True(MemberFieldKeyStore.TrySaveRecovery(database, recovery, keys));
            Insert(connection, "Okafor", "ben@example.org");
            using var db = new MySqlConnector.MySqlConnection(connection);
            db.Open();
            using (var reader = new MySqlConnector.MySqlCommand("SELECT LastName, Email FROM people", db).ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("Okafor", reader.GetString(0));
                // GetValue also returns the plain text, not only GetString.
                Assert.Equal("ben@example.org", reader.GetValue(1));
            }
            Assert.Equal("ben@example.org", MemberFieldRead.Text(new MySqlConnector.MySqlCommand("SELECT Email FROM people", db)));
            // Task.Run puts the async reader on a thread pool thread, so the keys must follow the
            // reader and not only the calling thread.
            string email = System.Threading.Tasks.Task.Run(async () =>
            {
                using var reader = await new MySqlConnector.MySqlCommand("SELECT Email FROM people", db).ExecuteReaderAsync();
                Assert.True(await reader.ReadAsync());
                return reader.GetString(0);
            }).GetAwaiter().GetResult();
            Assert.Equal("ben@example.org", email);
        });
    }

    // A LIKE on a sealed column cannot run in SQL: the reader skips the rows that fail it.
    [Fact]
    public void A_like_search_on_a_protected_field_returns_only_the_matching_people()
    {
        WithProtectedDatabase((connection, database, keys, recovery) =>
        {
            Assert.True(MemberFieldKeyStore.TrySaveRecovery(database, recovery, keys));
            Insert(connection, "Lee", "lee@example.org");
            Insert(connection, "Alexander", "alex@example.org");
            // A row with a null email, to show the LIKE on LastName does not depend on the other
            // member column.
            Insert(connection, "Leclerc", null);
            using var db = new MySqlConnector.MySqlConnection(connection);
            db.Open();
            // The rewrite turns this LIKE into a filter applied while reading, since the sealed
            // column cannot be matched in SQL.
            var search = new MySqlConnector.MySqlCommand("SELECT LastName FROM people WHERE LastName LIKE @name ORDER BY PersonId", db);
            search.Parameters.AddWithValue("@name", "le%");
            var found = new List<string>();
            using (var reader = search.ExecuteReader())
                while (reader.Read()) found.Add(reader.GetString(0));
            // The middle row fails the pattern and is skipped, and the rows that pass keep their
            // order.
            Assert.Equal(new[] { "Lee", "Leclerc" }, found);
        });
    }

    // The one-time conversion seals every stored row: a LIKE search run just before it filters
    // nothing there, and in a table without a key, values that differ only in case keep their own.
    [Fact]
    public void Encrypting_stored_rows_after_a_like_search_seals_every_row_and_keeps_values_differing_in_case()
    {
        WithProtectedDatabase((connection, database, keys, recovery) =>
        {
            Assert.True(MemberFieldKeyStore.TrySaveRecovery(database, recovery, keys));
            // SuppressRewrite lets the statements below write plain text, as rows from before the
            // opt-in would be.
            MemberFieldSession.SuppressRewrite.Value = true;
            try
            {
                // The visitors table has no key and two emails that differ only in case.
                Exec(connection, "INSERT INTO people (LastName) VALUES ('Lee'), ('Okafor')",
                    "CREATE TABLE visitors (Email VARCHAR(512))",
                    "INSERT INTO visitors (Email) VALUES ('Ann@example.org'), ('ann@example.org')");
            }
            finally { MemberFieldSession.SuppressRewrite.Value = false; }
            using var db = new MySqlConnector.MySqlConnection(connection);
            db.Open();
            // A LIKE search read to the end just before conversion; it must not leave a filter
            // behind that hides rows from the conversion.
            var search = new MySqlConnector.MySqlCommand("SELECT LastName FROM people WHERE LastName LIKE @name", db);
            search.Parameters.AddWithValue("@name", "le%");
            using (var reader = search.ExecuteReader())
                while (reader.Read()) { }

            // Four rows are sealed: two surnames in people and two emails in visitors; the people
            // rows have null emails, which are not counted.
            Assert.Equal(4, MemberFieldProtection.EncryptStoredRows(db));

            // Raw reads again, to check the stored text itself.
            MemberFieldSession.SuppressDecrypt.Value = true;
            try
            {
                var stored = new List<string>();
                foreach (string sql in new[] { "SELECT LastName FROM people", "SELECT Email FROM visitors" })
                    using (var reader = new MySqlConnector.MySqlCommand(sql, db).ExecuteReader())
                        while (reader.Read()) stored.Add(reader.GetString(0));
                // Every stored value is now an envelope.
                Assert.All(stored, value => Assert.True(MemberFieldCipher.IsEnvelope(value), value));
                // Ordinal order puts upper case first, and both email spellings survive, so
                // case-only duplicates were not merged.
                Assert.Equal(new[] { "Ann@example.org", "Lee", "Okafor", "ann@example.org" },
                    stored.Select(value => MemberFieldCipher.Decrypt(value, keys)).OrderBy(value => value, StringComparer.Ordinal));
            }
            finally { MemberFieldSession.SuppressDecrypt.Value = false; }
        });
    }

    // A database of its own, opted in on this PC with a fresh key, the hooks installed as at start;
    // afterwards the opt-in, the hooks and the database are taken away again.
    private static void WithProtectedDatabase(Action<string, string, MemberFieldKeys, string> body)
    {
        // Connection settings come from the program's local secrets file.
        var local = LocalDatabaseSecrets.Read(LocalDatabaseSettings.SecretPath)!;
        // The root connection is used when a root password is set; otherwise the ordinary one.
        string root = string.IsNullOrEmpty(local.RootPassword) ? local.ToConnectionString() : local.ToRootConnectionString();
        // A connection with no database selected, needed to drop and create the test database.
        string server = new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = string.Empty }.ConnectionString;
        const string database = "prinezo_test_member_fields";
        string connection = new MySqlConnector.MySqlConnectionStringBuilder(root) { Database = database }.ConnectionString;
        string recovery = Path.Combine(Path.GetTempPath(), "member-field-recovery-" + Guid.NewGuid().ToString("N") + ".txt");
        // Dropped first so a database left behind by an earlier run does not carry rows into this
        // one.
        Exec(server, "DROP DATABASE IF EXISTS `" + database + "`", "CREATE DATABASE `" + database + "` CHARACTER SET utf8mb4");
        // Only LastName has a blind index column, so only a LastName equality can be rewritten to
        // an index lookup.
        Exec(connection, "CREATE TABLE people (PersonId INT AUTO_INCREMENT PRIMARY KEY, LastName VARCHAR(512), Email VARCHAR(512), bidx_LastName VARCHAR(128))");
        try
        {
            // Install runs once per process; a later test puts back the hooks the last one took off.
            if (MemberFieldHarmony.Installed) MemberFieldHarmonyInstall.Apply();
            else MemberFieldHarmony.Install();
            // Checked before opting in, so no write runs without the hooks in place.
            Assert.True(MemberFieldHarmony.Installed);
            Assert.True(MemberFieldKeyStore.SetOptIn(database, true));
            // Fresh keys for this database; the body saves their recovery key itself.
            MemberFieldKeys keys = MemberFieldKeyStore.TryCreate(database)!;
            Assert.NotNull(keys);
            body(connection, database, keys, recovery);
        }
        finally
        {
            // Opting out first, then unpatching, then dropping, so no hook acts on a database
            // being removed.
            MemberFieldKeyStore.SetOptIn(database, false);
            // Removes every patch under the member-field Harmony id, which is why a later test
            // reapplies them.
            new HarmonyLib.Harmony("org.lorlevel.member-fields").UnpatchAll("org.lorlevel.member-fields");
            Exec(server, "DROP DATABASE IF EXISTS `" + database + "`");
            // The recovery file exists only if the test saved one.
            if (File.Exists(recovery)) File.Delete(recovery);
        }
    }

    /// <summary>
    /// Writes through the hooked connection, so the values are sealed and indexed as the program
    /// would seal them.
    /// </summary>
    private static void Insert(string connection, string lastName, string? email)
    {
        using var db = new MySqlConnector.MySqlConnection(connection);
        db.Open();
        var insert = new MySqlConnector.MySqlCommand("INSERT INTO people (LastName, Email) VALUES (@last, @email)", db);
        insert.Parameters.AddWithValue("@last", lastName);
        // A null email is sent as DBNull, since a null parameter value is not the same as SQL
        // NULL.
        insert.Parameters.AddWithValue("@email", (object?)email ?? DBNull.Value);
        insert.ExecuteNonQuery();
    }

    /// <summary>
    /// Runs each statement in order on one connection; used with rewriting on or off as the caller
    /// sets it.
    /// </summary>
    private static void Exec(string connection, params string[] statements)
    {
        using var db = new MySqlConnector.MySqlConnection(connection);
        db.Open();
        foreach (string sql in statements)
            new MySqlConnector.MySqlCommand(sql, db).ExecuteNonQuery();
    }
}
