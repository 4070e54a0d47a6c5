/*
 * Gives a church its own database with an owner login and a website login, then records the names
 * and sealed passwords on the church. ProvisionExistingAsync loads the church from the store,
 * creates the database and logins through the admin, and applies the website grants. Only after
 * both admin calls return does it seal the passwords with SecretBox under the master key and save
 * the record. A church already provisioned and not deleted is left untouched.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LorleVel.HostedDb;

/// <summary>
/// Creates a signed-up church's hosted database with its owner and website logins, and records
/// them (passwords sealed under the master key) on the church.
/// </summary>
public sealed class ProvisioningService
{
    private readonly IChurchStore _churches;
    private readonly IChurchDatabaseAdmin _admin;
    private readonly byte[] _masterKey;

    public ProvisioningService(IChurchStore churches, IChurchDatabaseAdmin admin, byte[] masterKey)
    {
        _churches = churches;
        _admin = admin;
        _masterKey = masterKey;
    }

    /// <summary>Provisions the church's database; a church already provisioned is left as it is.</summary>
    public async Task ProvisionExistingAsync(string churchId, CancellationToken cancellationToken)
    {
        var church = _churches.FindById(churchId)
            ?? throw new InvalidOperationException("No church sign-up has that id.");
        // A church whose database was deleted is provisioned again, under the same names.
        if (church.Provisioned && !church.DatabaseDeleted)
        {
            return;
        }

        // The names come from the first 16 lowercase hex characters of the SHA-256 of the id. The
        // same church therefore always gets the same letters-digits-underscore names, such as
        // "church_" plus 16 characters.
        var suffix = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(church.Id))).ToLowerInvariant()[..16];
        var database = "church_" + suffix;
        var user = "app_" + suffix;
        var websiteUser = "web_" + suffix;
        // Fresh passwords are made on every run, including a reprovision after deletion.
        var password = NewPassword();
        var websitePassword = NewPassword();

        await _admin.ProvisionAsync(database, user, password, websiteUser, websitePassword, cancellationToken).ConfigureAwait(false);
        await _admin.ApplyWebsiteGrantsAsync(database, websiteUser, cancellationToken).ConfigureAwait(false);

        // If either admin call throws, none of these fields are set and nothing is saved.
        church.DatabaseName = database;
        church.DatabaseUser = user;
        church.WebsiteUser = websiteUser;
        church.DatabasePasswordProtected = SecretBox.Encrypt(password, _masterKey);
        church.WebsitePasswordProtected = SecretBox.Encrypt(websitePassword, _masterKey);
        church.Provisioned = true;
        church.DatabaseDeleted = false;
        _churches.Save(church);
    }

    /// <summary>
    /// 24 random bytes give 32 Base64 characters with no padding, with '+' and '/' swapped for '-'
    /// and '_'.
    /// </summary>
    private static string NewPassword()
        => Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');
}
