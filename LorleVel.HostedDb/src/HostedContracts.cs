using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace LorleVel.HostedDb;

/// <summary>Churches on the hosted service and their database lifecycle.</summary>
public interface IChurchStore
{
    /// <summary>
    /// Writes the whole record, both for a new church and for a changed one.
    /// </summary>
    void Save(ChurchRecord church);

    ChurchRecord? FindById(string id);

    /// <summary>
    /// Lookups go by hash; the raw key or token is never what gets passed in here.
    /// </summary>
    ChurchRecord? FindByApiKeyHash(string hash);

    ChurchRecord? FindBySignupTokenHash(string hash);

    ChurchRecord? FindByStripeCustomer(string customerId);

    ChurchRecord? FindByStripeSubscription(string subscriptionId);

    IReadOnlyList<ChurchRecord> List();
}

/// <summary>Server work on a hosted church's database and its users.</summary>
public interface IChurchDatabaseAdmin
{
    /// <summary>Create the database with its owner and website users.</summary>
    Task ProvisionAsync(string database, string user, string password, string websiteUser,
        string websitePassword, CancellationToken cancellationToken);

    /// <summary>Give the website user its rights on the database.</summary>
    Task ApplyWebsiteGrantsAsync(string database, string websiteUser, CancellationToken cancellationToken);

    /// <summary>Take writes away from both users.</summary>
    Task SetReadOnlyAsync(string database, string user, string websiteUser, CancellationToken cancellationToken);

    /// <summary>Give writes back to both users.</summary>
    Task RestoreWriteAsync(string database, string user, string websiteUser, CancellationToken cancellationToken);

    Task DropDatabaseAsync(string database, CancellationToken cancellationToken);

    Task DropUsersAsync(string user, string websiteUser, CancellationToken cancellationToken);

    /// <summary>Load a SQL dump into a new database and return its name.</summary>
    Task<string> RestoreIntoNewDatabaseAsync(string churchId, string user, string websiteUser,
        Stream sql, DateTime utcNow, CancellationToken cancellationToken);

    /// <summary>
    /// Checks a database, such as a freshly restored one, before it is switched in.
    /// </summary>
    Task VerifyAsync(string database, CancellationToken cancellationToken);

    Task GrantUserAsync(string database, string user, string password, CancellationToken cancellationToken);

    /// <summary>The database as an export file.</summary>
    Task<byte[]> ExportAsync(string database, CancellationToken cancellationToken);
}

/// <summary>Kept backups for a hosted church.</summary>
public interface IBackupCatalog
{
    /// <summary>
    /// Backups kept for one church only.
    /// </summary>
    IReadOnlyList<BackupEntry> List(string churchId);

    BackupEntry? Find(string churchId, string backupId);

    void Add(BackupEntry entry);
}

/// <summary>Restore jobs; old databases are retained until a switch is confirmed.</summary>
public interface IRestoreStore
{
    void Save(RestoreJob job);

    RestoreJob? Find(string churchId, string restoreId);

    /// <summary>
    /// Restores whose old database is still kept and waits to be dropped once retention ends.
    /// </summary>
    IReadOnlyList<RestoreJob> ListRetaining();
}

/// <summary>Stripe subscription state for a hosted church.</summary>
public enum HostedSubscriptionStatus
{
    None,
    Trialing,
    Active,
    PastDue,
    Canceled,
    Unpaid,
    Deleted,
}

/// <summary>Stripe webhook events already handled.</summary>
public interface IStripeEventStore
{
    /// <summary>
    /// Used with Remember so a webhook Stripe delivers twice is handled only once.
    /// </summary>
    bool Seen(string eventId);

    void Remember(string eventId);
}

/// <summary>Hosting rows in the member database.</summary>
public interface ICloudChurchDatabase
{
    /// <summary>Mark the described worker as running now.</summary>
    Task ClaimWatcherAsync(DateTime utcNow, CancellationToken cancellationToken);

    /// <summary>True when a form's mail is already waiting or sent.</summary>
    Task<bool> AlreadyQueuedAsync(string identity, CancellationToken cancellationToken);

    /// <summary>Put one form in the outbox.</summary>
    Task QueueFormAsync(string kind, string identity, string subject, string title,
        string body, string submitter, string payloadJson, int prayerId, CancellationToken cancellationToken);

    /// <summary>A prayer request lands in the outbox.</summary>
    Task<int> QueuePrayerAsync(string firstName, string lastName, string email, string phone,
        string summary, string full, bool slides, bool staffOnly, CancellationToken cancellationToken);

    /// <summary>Ready rows no worker has taken yet.</summary>
    Task<IReadOnlyList<CloudPendingSend>> PendingSendsAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Move a row only while it still reads the state from the read, so two
    /// hosts cannot both claim it. False means someone else already moved it.
    /// </summary>
    Task<bool> TryMarkDispatchAsync(int id, string fromState, string toState, CancellationToken cancellationToken);

    /// <summary>People who get a notice for any of the given groups.</summary>
    Task<CloudAudience> AudienceAsync(IReadOnlyList<string> groups, CancellationToken cancellationToken);
}

/// <summary>Verify the member database login.</summary>
public interface ICloudDatabaseProbe
{
    /// <summary>
    /// True only when the login connects; a failed login gives false.
    /// </summary>
    Task<bool> CanConnectAsync(CloudDatabaseLogin login, CancellationToken cancellationToken);
}

/// <summary>Reads the mailbox with the provider secrets it is given.</summary>
public interface ICloudMailbox
{
    Task<IReadOnlyList<CloudMailboxMessage>> ReadAsync(
        CloudProviderSecrets secrets, CancellationToken cancellationToken);
}

/// <summary>Sends email, text messages and voice calls.</summary>
public interface ICloudTransport
{
    /// <summary>
    /// Each send reports success as a bool, so a caller can retry or record the failure.
    /// </summary>
    Task<bool> SendEmailAsync(CloudEmailRequest request, CancellationToken cancellationToken);

    Task<bool> SendSmsAsync(CloudTwilioRequest request, CancellationToken cancellationToken);

    Task<bool> SendVoiceAsync(CloudTwilioRequest request, CancellationToken cancellationToken);
}

/// <summary>Every address a host name maps to, for the safety check.</summary>
public interface IHostAddressLookup
{
    /// <summary>
    /// Returns every address, so the check can reject a host if any one of its addresses is
    /// refused.
    /// </summary>
    Task<IReadOnlyList<IPAddress>> LookupAsync(string host, CancellationToken cancellationToken);
}

/// <summary>Cloud notification accounts and their test tickets.</summary>
public interface ICloudNotificationStore
{
    void Save(CloudNotificationAccount account);

    CloudNotificationAccount? FindByApiKeyHash(string hash);

    CloudNotificationAccount? FindByHostedChurch(string churchId);

    /// <summary>Accounts the shared worker has to send for.</summary>
    IReadOnlyList<CloudNotificationAccount> ListEnabled();

    /// <summary>
    /// Stores a test ticket; FindProbe then returns it only while it is live and unused.
    /// </summary>
    void SaveProbe(CloudProbeTicket ticket);

    /// <summary>A live unused test ticket for a token hash, or null.</summary>
    CloudProbeTicket? FindProbe(string tokenHash, DateTime utcNow);
}

/// <summary>The license portal's purchase records.</summary>
public interface ILicenseCustomerStore
{
    /// <summary>The newest record for an order number, or null.</summary>
    LicenseCustomerRecord? FindByOrder(string orderNumber);

    /// <summary>The newest record for an email, ignoring case, or null.</summary>
    LicenseCustomerRecord? FindLatestByEmail(string email);

    /// <summary>The newest record holding a support number, or null.</summary>
    LicenseCustomerRecord? FindLatestBySupportNumber(string supportNumber);

    /// <summary>True when the record was written.</summary>
    bool TryInsert(LicenseCustomerRecord record);

    /// <summary>Write a changed record back.</summary>
    void Update(LicenseCustomerRecord record);

    /// <summary>Every record, for the admin listing.</summary>
    IReadOnlyList<LicenseCustomerRecord> List();

    /// <summary>
    /// Record that a named step has been worth an email alert. True the first
    /// time a step is named for an order number, and false from then on.
    /// </summary>
    bool TryNoteAlert(string orderNumber, string step);
}

/// <summary>Sends the portal's license mail.</summary>
public interface ILicenseMailer
{
    /// <summary>
    /// The outcome comes back as a result for the caller to act on.
    /// </summary>
    Task<LicenseMailSendResult> SendAsync(LicenseMailMessage message, CancellationToken cancellationToken);
}

/// <summary>The layout of the member table.</summary>
public interface IMemberSchema
{
    /// <summary>The member table's columns.</summary>
    IReadOnlyList<MemberColumnInfo> Columns { get; }
}

/// <summary>Customer portal login link mail.</summary>
public interface IPortalLicenseLink
{
    /// <summary>Mail the login link for a record.</summary>
    Task SendAsync(LicenseCustomerRecord record, CancellationToken cancellationToken);
}

/// <summary>Stripe Checkout and subscription calls.</summary>
public interface IHostedBilling
{
    /// <summary>
    /// When false, no Checkout calls should be made.
    /// </summary>
    bool IsConfigured { get; }

    /// <summary>Checkout for the annual plan.</summary>
    Task<string> CreateAnnualCheckoutAsync(ChurchRecord church, CancellationToken cancellationToken);

    /// <summary>True when the support tier Price ids are configured.</summary>
    bool SupportConfigured { get; }

    /// <summary>One-time support Checkout for the chosen level.</summary>
    Task<SupportOrder> OrderSupportAsync(
        ChurchRecord church, SupportTier tier, CancellationToken cancellationToken);
}

/// <summary>
/// Renewal pricing and Stripe billing-portal access for Hosting, kept apart
/// from new hosted Checkout.
/// </summary>
public interface IHostingRenewalBilling
{
    /// <summary>
    /// Ask Stripe for the current renewal price. Returns null when Stripe
    /// cannot answer.
    /// </summary>
    Task<HostingRenewalQuote?> TryRenewalQuoteAsync(
        ChurchRecord church, CancellationToken cancellationToken);

    /// <summary>
    /// A link into the customer's Stripe billing portal, or null when Stripe is
    /// not configured or the customer cannot be reached.
    /// </summary>
    Task<string?> CreatePortalUrlAsync(
        ChurchRecord church, CancellationToken cancellationToken);
}

/// <summary>Stripe API calls that need the secret key.</summary>
public interface IStripeSubscriptionLookup
{
    /// <summary>
    /// Null when Stripe cannot find the subscription or cannot be reached.
    /// </summary>
    Task<StripeSubscriptionSnapshot?> TryGetAsync(string subscriptionId, CancellationToken cancellationToken);
}

/// <summary>Outbound mail for trial notices and portal auth.</summary>
public interface ITrialNoticeMail
{
    /// <summary>
    /// The plain trial notice; the download link goes into the body and never an attached file.
    /// </summary>
    Task<bool> SendAsync(string email, string downloadUrl, TrialNoticeKind kind, CancellationToken cancellationToken);

    /// <summary>
    /// One warning that the 45-day trial is about to end. It carries the end
    /// date, the buying and hosting links, and, when there is one, the
    /// deletion date and a secure backup link.
    /// </summary>
    Task<bool> SendEndingAsync(string email, TrialEndingNotice notice, CancellationToken cancellationToken);

    /// <summary>Plain mail: support receipt, portal login, test message.</summary>
    Task<bool> SendPlainAsync(string email, string subject, string body, CancellationToken cancellationToken);
}
