/*
 * Runs three hosted-service stages in turn against the MariaDB server named on the command line
 * and writes each outcome to the console. The first is a licence sale through signed checkout
 * payloads. The second takes a hosted church through subscription webhooks, notification passes
 * and retention. The third uploads a service package and fetches it on a paired device. All three
 * stages share one master key kept in a file under the output folder and one run stamp. The church
 * id made in the second stage feeds the third.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using LorleVel.HostedDb;
using LorleVel.Licensing;
using MySqlConnector;

namespace HostedServices;

// Sets the hosted services of LorleVel.HostedDb going on MariaDB, one after another, as their code joins them:
// a licence sale, Stripe webhooks for a hosted church, a cloud notification cycle, retention and
// the service package store. Outside hosts (Brevo, Twilio, the forms mailbox, Stripe's own API)
// are stand-ins that write what they are sent to the outbox folder; Stripe's API answers "unpaid".
//
//   HostedServices.exe --host 127.0.0.1 --port 3306 --user NAME --password SECRET [--out FOLDER]
//
// The account needs to create databases and users (the hosted churches' own). The licence
// register connects with TLS, as its code requires, so the server needs ssl_cert and ssl_key.
internal static class Program
{
    /// <summary>
    /// Every payload in this run is signed with this value; the cases that hand the service a
    /// different secret show how a mismatch is answered.
    /// </summary>
    private const string WebhookSecret = "whsec_example";

    private static int Main(string[] args)
    {
        var host = Arg(args, "--host", "127.0.0.1");
        // int.Parse sits outside the try, so a non-numeric --port ends the program with an
        // unhandled exception rather than exit code 1.
        var port = int.Parse(Arg(args, "--port", "3306"));
        var user = Arg(args, "--user", "");
        var password = Arg(args, "--password", "");
        var outDir = Arg(args, "--out", Path.Combine(Path.GetTempPath(), "lorlevel-hosted-example"));
        var outbox = Path.Combine(outDir, "outbox");
        // Creating the outbox also creates the output folder, which the key file and every later
        // path under it need.
        Directory.CreateDirectory(outbox);
        var server = new MySqlConnectionStringBuilder { Server = host, Port = (uint)port, UserID = user, Password = password }.ConnectionString;
        // The same master key goes to the licence store, the provisioning service and the package
        // store.
        var masterKey = KeyFile(Path.Combine(outDir, "master.key"));
        // The UTC time to the second is appended to order, event, customer and church ids, so a
        // later run uses fresh ids in the same databases.
        var stamp = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
        try
        {
            SellLicences(host, port, user, password, masterKey, outDir, outbox, stamp).GetAwaiter().GetResult();
            // The church id returned here is the one the package store keys its upload and pairing
            // to.
            var churchId = HostChurch(server, masterKey, outbox, stamp).GetAwaiter().GetResult();
            PackageService(outDir, masterKey, churchId);
            Console.WriteLine("Done. Mail and messages the stand-ins were sent: " + outbox);
            return 0;
        }
        catch (Exception exception)
        {
            // A failure in any stage prints the whole exception and gives exit code 1; the stages
            // after it do not run.
            Console.WriteLine("Stopped: " + exception);
            return 1;
        }
    }

    // ---- Licence sale: AppLicenseService, signed by LicenseDocument, stored in MariaDB, mailed --

    private static async Task SellLicences(string host, int port, string user, string password, byte[] masterKey, string outDir, string outbox, string stamp)
    {
        // The example's own key pair, made for this run: it signs these licences and nothing else.
        var keyPath = Path.Combine(outDir, "example-signing.key");
        // The 32-byte file key encrypts the new key pair on disk, and the signer is given the same
        // key to read it back.
        var fileKey = RandomNumberGenerator.GetBytes(32);
        var keyPair = LicenseKeyStore.Generate();
        LicenseKeyStore.WriteEncrypted(keyPath, keyPair, fileKey);

        var store = new MariaDbLicenseCustomerStore(host, port, user, password, "lorlevel_example_license", masterKey);
        var mailer = new BrevoLicenseMailer("stand-in-key", new HttpClient(new MailStandIn(outbox)));
        var licences = new AppLicenseService(store, new FileAppLicenseSigner(keyPath, fileKey), mailer, new ConsoleLog(), new AppLicensePrices(), "ops@example.org");

        foreach (var (order, church, email) in new[] { ("cs_" + stamp + "_1", "Grace Chapel", "office@grace.example"), ("cs_" + stamp + "_2", "Hope Church", "admin@hope.example") })
        {
            // The payload is built by concatenation, so the church names and emails must hold no
            // quote characters to stay valid JSON.
            var payload = "{\"id\":\"evt_" + order + "\",\"type\":\"checkout.session.completed\",\"data\":{\"object\":{\"id\":\"" + order + "\",\"payment_status\":\"paid\","
                + "\"amount_total\":9900,\"currency\":\"usd\",\"customer_details\":{\"email\":\"" + email + "\"},"
                + "\"metadata\":{\"product\":\"app-license\",\"church\":\"" + church + "\",\"contact\":\"Robin\"}}}}";
            var header = StripeWebhooks.Sign(payload, WebhookSecret, DateTime.UtcNow);
            // The header was signed with WebhookSecret but is checked here against another secret,
            // so this line shows the answer to a mismatched signature.
            var forged = await licences.HandleCheckoutAsync(payload, header, "whsec_not_ours", default);
            Console.WriteLine("Licence checkout with a wrong signature: " + (forged.Accepted ? "accepted" : "refused") + ". " + forged.Detail);
            var sold = await licences.HandleCheckoutAsync(payload, header, WebhookSecret, default);
            var record = store.FindByOrder(order);
            // Verified only when a record exists for the order and its licence file verifies
            // against this run's public key.
            var verified = record != null && LicenseDocument.TryVerify(record.LicenseFile, new[] { keyPair.PublicKey }, out _);
            Console.WriteLine("Licence checkout " + order + ": " + sold.Detail + " Support number " + record?.SupportNumber + ", emailed " + record?.Emailed + ", signature verifies " + verified + ".");
        }
    }

    // ---- A hosted church: Stripe webhooks, its database, cloud notifications, retention --------

    private static async Task<string> HostChurch(string server, byte[] masterKey, string outbox, string stamp)
    {
        // The hosting database is named on a copy of the server connection string and created
        // next, before the stores that use it are built.
        var hosting = new MySqlConnectionStringBuilder(server) { Database = "lorlevel_example_hosting" }.ConnectionString;
        Exec(server, "CREATE DATABASE IF NOT EXISTS lorlevel_example_hosting");
        var churches = new MariaChurchStore(hosting);
        var restores = new MariaRestoreStore(hosting);
        var admin = new MariaChurchAdmin(server);
        var billing = new UnpaidBilling();
        // The event store is a new in-memory instance, so it knows only the events seen in this
        // run.
        var webhooks = new SubscriptionWebhookService(churches, new ProvisioningService(churches, admin, masterKey), null, admin, billing, new MemoryStripeEventStore());

        var church = new ChurchRecord { Id = "grace-" + stamp, Email = "office@grace.example", StripeCustomerId = "cus_" + stamp, StripeSubscriptionId = "sub_" + stamp };
        churches.Save(church);
        // Records which church owns the subscription, so the billing lookup can name the church
        // for an invoice event that carries only the subscription id.
        billing.Subscriptions[church.StripeSubscriptionId] = church.Id;

        var checkout = "{\"id\":\"evt_h" + stamp + "\",\"type\":\"checkout.session.completed\",\"data\":{\"object\":{\"customer\":\"" + church.StripeCustomerId
            + "\",\"subscription\":\"" + church.StripeSubscriptionId + "\",\"metadata\":{\"church_id\":\"" + church.Id + "\",\"product\":\"hosting\"}}}}";
        await Webhook(webhooks, "Hosting checkout", checkout, WebhookSecret);
        // The same event id is delivered a second time; the line shows how the service treats a
        // repeat.
        await Webhook(webhooks, "The same event delivered again", checkout, WebhookSecret);
        await Webhook(webhooks, "Hosting checkout with a wrong signature", checkout, "whsec_not_ours");
        // The failed invoice names only its subscription; Stripe's API (the stand-in) says whose.
        var failed = "{\"id\":\"evt_f" + stamp + "\",\"type\":\"invoice.payment_failed\",\"data\":{\"object\":{\"subscription\":\"" + church.StripeSubscriptionId + "\"}}}";
        await Webhook(webhooks, "Failed invoice", failed, WebhookSecret);
        // Reloaded from the store so that the status and database name printed are the ones stored
        // after the webhooks.
        church = churches.FindById(church.Id);
        Console.WriteLine("Church " + church.Id + ": " + church.Status + ", database " + church.DatabaseName + " provisioned " + church.Provisioned + ".");

        // The notification cycle runs on the church's own database, named by the reloaded record.
        await Notifications(new MySqlConnectionStringBuilder(server) { Database = church.DatabaseName }.ConnectionString, outbox);

        var now = DateTime.UtcNow;
        foreach (var days in new[] { 31, 91 })
        {
            // The clock is captured once as now, so both runs measure from the same moment. The
            // first sees now plus 31 days and the second now plus 91.
            var report = await new RetentionService(churches, restores, admin, () => now.AddDays(days)).ApplyAsync(default);
            Console.WriteLine("Retention " + days + " days on: " + JsonSerializer.Serialize(report));
        }
        church = churches.FindById(church.Id);
        Console.WriteLine("Church " + church.Id + ": " + church.Status + ", read-only " + church.ReadOnlyApplied + ", database deleted " + church.DatabaseDeleted + ".");
        return church.Id;
    }

    private static async Task Webhook(SubscriptionWebhookService webhooks, string what, string payload, string secret)
    {
        // The header is always signed with WebhookSecret, while secret is what the service checks
        // it against, so passing any other secret makes them differ.
        var result = await webhooks.HandleDetailedAsync(payload, StripeWebhooks.Sign(payload, WebhookSecret, DateTime.UtcNow), secret, default);
        Console.WriteLine(what + ": " + (result.Accepted ? "accepted" : "refused") + ". " + result.Detail);
    }

    private static async Task Notifications(string churchDatabase, string outbox)
    {
        var database = new MariaCloudDatabase(churchDatabase);
        var secrets = new CloudProviderSecrets
        {
            BrevoApiKey = "stand-in-key", SenderEmail = "office@grace.example", SenderName = "Grace Chapel",
            TwilioAccountSid = "AC-stand-in", TwilioAuthToken = "stand-in", TwilioFrom = "+15550100",
            MailboxHost = "mailbox.stand-in", MailboxUser = "forms@grace.example", MailboxPassword = "stand-in",
            NotificationPin = "4321", AdminEmail = "office@grace.example",
        };
        var mailbox = new MailboxStandIn();
        var transport = new TransportStandIn(outbox);
        // Pass 1 runs before approval, pass 2 after it, and pass 3 shows what is left once pass 2
        // has run.
        for (var pass = 1; pass <= 3; pass++)
        {
            var result = await CloudNotificationCycle.RunAsync(secrets, mailbox, database, transport, DateTime.UtcNow, default);
            Console.WriteLine("Notification pass " + pass + ": queued " + result.Queued + ", sent " + result.Sent + (result.Error.Length > 0 ? ", " + result.Error : "") + ".");
            if (pass == 1)
            {
                // Staff approve the requests in the program's approval queue, which marks them
                // for the cloud to send.
                database.ApproveNotifications();
            }
        }
    }

    // ---- The presentation service package store ---------------------------------------------

    private static void PackageService(string outDir, byte[] masterKey, string churchId)
    {
        // The store keeps an index in a database file and package data in a folder, both under the
        // output folder, and is given the master key.
        var store = new ServicePackageStore(Path.Combine(outDir, "service-packages.db"), Path.Combine(outDir, "service-packages"), masterKey);
        var folder = Path.Combine(outDir, "service-" + churchId);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "order-of-service.txt"), "Welcome\nHymn 12\nSermon");
        // A zip failure throws, which Main's catch reports as a stopped run.
        if (!ServicePackageArchive.TryZipFolder(folder, new ServicePackageManifest { PlanId = 1, ServiceDate = "2026-12-20", ServiceName = "Morning Worship" }, out var zip, out var zipError))
        {
            throw new InvalidOperationException(zipError);
        }

        // Sealing gives the blob, its wrapped key and a SHA-256 digest; the summary records the
        // digest and the blob length.
        var sealedPackage = ServicePackageCrypto.Seal(zip, store.ChurchKey(churchId));
        var summary = new ServicePackageSummary { ServiceDate = "2026-12-20", ServiceName = "Morning Worship", BuiltBy = "Robin", Sha256 = sealedPackage.Sha256, Size = sealedPackage.Blob.Length };
        var uploadId = store.BeginUpload(churchId, summary, sealedPackage.WrappedKey);
        // The whole blob goes up as a single chunk at offset 0.
        store.AppendChunk(churchId, uploadId, 0, sealedPackage.Blob);
        var packageId = store.CompleteUpload(churchId, uploadId, "Robin", DateTime.UtcNow, out var uploadError);
        // An empty package id means the upload did not complete, and the error text is printed
        // instead.
        Console.WriteLine("Service package uploaded: " + (packageId.Length > 0 ? packageId : uploadError));

        var pairing = store.StartPairing("Presentation PC", DateTime.UtcNow, "127.0.0.1");
        // The five-digit code here is not the one StartPairing issued; this line shows the store's
        // answer to it.
        var wrongCode = store.Approve(churchId, "12345", "Robin", true, "Admin", DateTime.UtcNow);
        Console.WriteLine("Pairing with a 5-digit code: " + (wrongCode.Ok ? "approved" : wrongCode.Error));
        // Approval with the issued code; Poll then reports readiness and gives the device the
        // token used for listing and reading packages.
        var approved = store.Approve(churchId, pairing.Code, "Robin", true, "Admin", DateTime.UtcNow);
        var poll = store.Poll(pairing.PairingId, DateTime.UtcNow);
        Console.WriteLine("Pairing approved " + approved.Ok + ", device ready " + poll.Ready + ".");
        foreach (var package in store.ListForDevice(poll.Token))
        {
            store.TryReadForDevice(poll.Token, package.Id, out var blob, out var wrappedKey, out _);
            // Opening uses the key the store gives the device. Unzipping runs only when opening
            // succeeds, and the error from either step ends up in openError.
            var opened = ServicePackageCrypto.TryOpen(blob, wrappedKey, store.ChurchKeyForDevice(poll.Token), out var plain, out var openError)
                && ServicePackageArchive.TryUnzip(plain, Path.Combine(outDir, "presentation-pc", package.Id), out _, out openError);
            Console.WriteLine("Presentation PC opened " + package.ServiceName + " " + package.ServiceDate + ": " + (opened ? "yes" : openError));
        }
    }

    // ---- Settings and small helpers ---------------------------------------------------------

    private static string Arg(string[] args, string name, string fallback)
    {
        var at = Array.IndexOf(args, name);
        // Takes the argument after the first occurrence of the flag, so "--port 3307" gives
        // "3307". A missing flag, or one given last, yields the fallback.
        return at >= 0 && at + 1 < args.Length ? args[at + 1] : fallback;
    }

    private static byte[] KeyFile(string path)
    {
        // The first run writes 32 random bytes; later runs read the same file, so the key stays
        // the same across runs.
        if (!File.Exists(path))
        {
            File.WriteAllBytes(path, RandomNumberGenerator.GetBytes(32));
        }
        return File.ReadAllBytes(path);
    }

    internal static void Exec(string connectionString, string sql, params (string Name, object Value)[] parameters)
    {
        // Each call opens and closes its own connection; the parameters are added by name before
        // the statement runs.
        using var connection = new MySqlConnection(connectionString);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }
        command.ExecuteNonQuery();
    }
}
