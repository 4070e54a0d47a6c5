/*
 * Handles Tithe.ly in two ways, chosen by ChurchIsHosted on every call. A hosted church's test,
 * key save and manual sync go to HostedServiceClient with the saved service key. Otherwise this PC
 * keeps the keys in a protected file, fetches recent charges with TithelyApiClient, and has
 * TithelySyncPlanner match them against people, funds and the imports already on record.
 * OfferingDatabase then applies the plan and records the outcome under the Eastern date. The
 * nightly sync runs the same office path, but only on the PC named as the office PC, at most once
 * per Eastern date, and it mails a notice when failures mount.
 */
namespace PrineZo;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LorleVel.Tithely;
using static PrineZo.PeopleDatabase;

/// <summary>The Tithe.ly keys kept on the office PC, sealed to this machine.</summary>
public sealed class TithelyOfficeKeys
{
    /// <summary>
    /// Both default to empty, so a fresh instance never holds null.
    /// </summary>
    public string PublicKey { get; set; } = string.Empty;
    public string PrivateKey { get; set; } = string.Empty;
}

/// <summary>
/// Brings Tithe.ly gifts into Offering: tests and saves the keys, runs a sync on request, and the
/// nightly sync on the office PC. A hosted church hands each of these to the hosted service.
/// </summary>
public static class TithelySyncService
{
    /// <summary>
    /// SaveKeysAsync writes under this name, and RunOfficeAsync reads it back through KeysPath.
    /// </summary>
    private const string KeysFileName = "tithely-keys.bin";

    /// <summary>Changing this entropy text makes saved key files unreadable.</summary>
    private static readonly byte[] KeysEntropy = Encoding.UTF8.GetBytes("LorleVel.Tithely.Keys.v1");

    /// <summary>True when this PC uses the hosted database with a saved service key.</summary>
    public static bool ChurchIsHosted()
    {
        // Both conditions must hold: a hosted placement with no saved service key is handled as an
        // office PC.
        return LocalDatabaseChoice.IsHostedInUse(LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath))
               && HostedApiKey().Length > 0;
    }

    /// <summary>Tries the keys in the boxes; nothing is saved.</summary>
    public static async Task<string> TestAsync(string organizationId, string publicKey, string privateKey, bool live, bool sample, CancellationToken cancellationToken)
    {
        // A null answer from the service gives Tithely_HostedUnavailable, and a failed answer
        // shows the service's own message when it has one.
        if (ChurchIsHosted())
        {
            HostedTithelyTest? hosted = await HostedServiceClient.TestTithelyAsync(HostedApiKey(), Clean(organizationId), Clean(publicKey), Clean(privateKey), live, sample, cancellationToken).ConfigureAwait(true);
            if (hosted == null) return Strings.Tithely_HostedUnavailable;
            return hosted.Ok ? Strings.Tithely_TestOk : (hosted.Message.Length > 0 ? hosted.Message : Strings.Tithely_TestFailed);
        }

        TithelyCredentials credentials = new TithelyCredentials
        {
            Live = live,
            OrganizationId = Clean(organizationId),
            PublicKey = Clean(publicKey),
            PrivateKey = Clean(privateKey),
        };
        // The completeness check comes before ForSample, because ForSample fills in placeholder
        // keys that would always pass it.
        if (!sample && !credentials.IsComplete) return Strings.Tithely_NeedKeys;
        if (sample) credentials = ForSample(credentials);

        using TithelyApiClient client = CreateClient(live, sample, out HttpMessageHandler? handler);
        try
        {
            TithelyFetchResult result = await client.TestAsync(credentials, cancellationToken).ConfigureAwait(true);
            if (!result.Ok) return Strings.Tithely_TestFailed;
            return sample ? Strings.Tithely_SampleReady : Strings.Tithely_TestOk;
        }
        finally
        {
            handler?.Dispose();
        }
    }

    /// <summary>
    /// Saves the organization, Live/Sample switches and office choice. Keys are saved when both are
    /// typed; both blank keeps the saved keys; only one typed is refused.
    /// </summary>
    public static async Task<string> SaveKeysAsync(string organizationId, string publicKey, string privateKey, bool live, bool sample, bool officePc, CancellationToken cancellationToken)
    {
        string publicText = Clean(publicKey);
        string privateText = Clean(privateKey);
        // Refuses when exactly one key is typed: public "abc" with a blank private gives false !=
        // true, which is refused. Two blanks give true == true and go on with newKeys false.
        if ((publicText.Length == 0) != (privateText.Length == 0)) return Strings.Tithely_KeysNeedBoth;
        bool newKeys = publicText.Length > 0;
        bool hostedChurch = ChurchIsHosted();

        // A hosted church with blank keys skips both branches and only saves the settings below.
        // Typed keys go to the service when hosted, and to the local protected file otherwise.
        if (hostedChurch && newKeys)
        {
            HostedTithelySave? saved = await HostedServiceClient.SaveTithelyKeysAsync(HostedApiKey(), Clean(organizationId), publicText, privateText, live, cancellationToken).ConfigureAwait(true);
            if (saved == null) return Strings.Tithely_HostedUnavailable;
            if (!saved.Saved) return saved.Error.Length > 0 ? saved.Error : Strings.Tithely_KeysNotSaved;
        }
        else if (newKeys)
        {
            if (!ProtectedSecretFile.TryWrite(KeysFileName, new TithelyOfficeKeys { PublicKey = publicText, PrivateKey = privateText }, KeysEntropy))
            {
                return Strings.Tithely_KeysNotSaved;
            }
        }

        // Ticking the office toggle names this PC; unticking it here clears only this PC's name,
        // so another PC's choice is kept.
        OfferingDatabase.TithelySyncState state = OfferingDatabase.Instance.GetTithelySyncState();
        // Example: the saved office PC is "OFFICE1", this PC is "FRONT", and the toggle is
        // unticked. The name does not match, so "OFFICE1" stays. A hosted church always clears the
        // name, since the nightly sync returns early when hosted.
        string machine = state.DesignatedMachine ?? string.Empty;
        if (hostedChurch)
        {
            machine = string.Empty;
        }
        else if (officePc)
        {
            machine = Environment.MachineName;
        }
        else if (string.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
        {
            machine = string.Empty;
        }

        // Runs even when no new keys were typed, so organization and switch changes are saved on
        // their own.
        if (!OfferingDatabase.Instance.SaveTithelySyncSettings(Clean(organizationId), live, sample, machine))
        {
            return Strings.Tithely_KeysNotSaved;
        }

        return Strings.Tithely_KeysSaved;
    }

    /// <summary>Runs one sync now, from the Offering screen.</summary>
    public static async Task<TithelySyncOutcome> SyncNowAsync(CancellationToken cancellationToken)
    {
        OfferingDatabase.TithelySyncState state = OfferingDatabase.Instance.GetTithelySyncState();
        // Taken before the sync starts, so the run is recorded under the date on which it began.
        string easternDate = TithelySchedule.EasternDate(DateTimeOffset.UtcNow);
        if (ChurchIsHosted())
        {
            // The hosted path records nothing locally; only the office path below calls
            // RecordTithelySync.
            HostedTithelySync? hosted = await HostedServiceClient.SyncTithelyAsync(HostedApiKey(), state.PracticeSample, cancellationToken).ConfigureAwait(true);
            if (hosted == null) return Failed(Strings.Tithely_HostedUnavailable);
            return hosted.Ok
                ? Succeeded(hosted.Imported, hosted.Skipped, hosted.Unmatched, hosted.Reversed, hosted.UnknownFunds)
                : Failed(hosted.Message.Length > 0 ? hosted.Message : Strings.Tithely_SyncFailed);
        }

        TithelySyncOutcome outcome = await RunOfficeAsync(state, cancellationToken).ConfigureAwait(true);
        OfferingDatabase.Instance.RecordTithelySync(outcome, easternDate);
        return outcome;
    }

    /// <summary>
    /// The nightly sync: once a night on the office PC, in the timer window (or the fallback
    /// window when the timer window was missed). Two failures in a row mail the church once.
    /// </summary>
    public static async Task RunNightlyIfDueAsync()
    {
        try
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            // Either window is enough; outside both, the call returns at once.
            if (!TithelySchedule.IsTimerWindow(now) && !TithelySchedule.IsFallbackWindow(now)) return;
            if (ChurchIsHosted()) return;

            OfferingDatabase.TithelySyncState state = OfferingDatabase.Instance.GetTithelySyncState();
            // An empty designation means no PC runs the nightly sync.
            if (state.DesignatedMachine.Length == 0 || !string.Equals(state.DesignatedMachine, Environment.MachineName, StringComparison.OrdinalIgnoreCase)) return;

            string easternDate = TithelySchedule.EasternDate(now);
            // This comparison to LastRunEtDate is what limits the nightly sync to one run per
            // Eastern date.
            if (string.Equals(state.LastRunEtDate, easternDate, StringComparison.Ordinal)) return;

            TithelySyncOutcome outcome = await RunOfficeAsync(state, CancellationToken.None).ConfigureAwait(true);
            // The failure count and notice flag are read from the state returned after this run
            // was recorded, so they include this run.
            OfferingDatabase.TithelySyncState after = OfferingDatabase.Instance.RecordTithelySync(outcome, easternDate);
            if (!outcome.Ok && TithelySchedule.ShouldNotifyAdmin(after.ConsecutiveFailures, after.FailureNoticeSent))
            {
                if (await NotifyAsync(outcome.Message).ConfigureAwait(true))
                {
                    // The flag is set only after a send reports success, so a failed send leaves
                    // it unset.
                    OfferingDatabase.Instance.MarkTithelyFailureNoticeSent();
                }
            }
        }
        catch (Exception exception)
        {
            // Every exception ends here and is logged, never rethrown, because nobody is waiting
            // on this call.
            SimpleFileLogger.LogError("The nightly Tithe.ly sync failed", exception);
        }
    }

    /// <summary>Fetches the last weeks of charges, plans the import and applies it to Offering.</summary>
    private static async Task<TithelySyncOutcome> RunOfficeAsync(OfferingDatabase.TithelySyncState state, CancellationToken cancellationToken)
    {
        // Practice sample mode reads no keys file; its credentials come from ForSample below.
        TithelyOfficeKeys? keys = state.PracticeSample ? null : ProtectedSecretFile.Read<TithelyOfficeKeys>(KeysPath(), KeysEntropy);
        TithelyCredentials credentials = new TithelyCredentials
        {
            Live = state.UseLive,
            OrganizationId = state.OrganizationId ?? string.Empty,
            PublicKey = keys?.PublicKey ?? string.Empty,
            PrivateKey = keys?.PrivateKey ?? string.Empty,
        };
        if (!state.PracticeSample && !credentials.IsComplete) return Failed(Strings.Tithely_NeedKeys);
        if (state.PracticeSample) credentials = ForSample(credentials);

        TithelyFetchResult fetched;
        using (TithelyApiClient client = CreateClient(state.UseLive, state.PracticeSample, out HttpMessageHandler? handler))
        {
            try
            {
                // Asks for charges from LookbackDays before now up to the present.
                fetched = await client.ListChargesAsync(credentials, DateTimeOffset.UtcNow.AddDays(-TithelySchedule.LookbackDays), cancellationToken).ConfigureAwait(true);
            }
            finally
            {
                handler?.Dispose();
            }
        }

        // The API's own error text is preferred over the generic message.
        if (!fetched.Ok) return Failed(fetched.Error.Length > 0 ? fetched.Error : Strings.Tithely_SyncFailed);

        // The stored transaction ids and fingerprints go to the planner along with the fetched
        // charges.
        OfferingDatabase.TithelyImportKeys existing = OfferingDatabase.Instance.GetTithelyImportKeys();
        // Only people with a positive PersonId are offered for matching, and every null text field
        // becomes empty.
        List<TithelyPersonRef> people = PeopleDatabase.Instance.GetAllPeople()
            .Where(person => person.PersonId > 0)
            .Select(person => new TithelyPersonRef
            {
                PersonId = person.PersonId,
                Email = person.Email ?? string.Empty,
                TithelyDonorEmail = person.TithelyDonorEmail ?? string.Empty,
                TithelyDonorId = person.TithelyDonorId ?? string.Empty,
                FirstName = person.FirstName ?? string.Empty,
                PreferredName = person.PreferredName ?? string.Empty,
                LastName = person.LastName ?? string.Empty,
            })
            .ToList();
        List<TithelyFundRef> funds = OfferingDatabase.Instance.GetFunds(false)
            .Select(fund => new TithelyFundRef { FundId = fund.FundId, Name = fund.Name ?? string.Empty, IsActive = fund.IsActive })
            .ToList();

        TithelySyncPlan plan = TithelySyncPlanner.Plan(fetched.Charges, people, existing.TransactionIds, existing.Fingerprints, funds);
        // A planning error stops the run before anything is applied.
        if (plan.Error.Length > 0) return Failed(plan.Error);

        // The user id is null when nobody is signed in, as is usual for the nightly run.
        TithelySyncOutcome applied = OfferingDatabase.Instance.ApplyTithelyPlan(plan, CurrentUserId());
        if (!applied.Ok) return applied;
        // Rebuilt through Succeeded, so the message comes from Tithely_SyncOk and LastRunUtc is
        // the finishing time.
        return Succeeded(applied.Imported, applied.Skipped, applied.Unmatched, applied.Reversed, applied.UnknownFunds);
    }

    /// <summary>The practice sample needs no keys, but the client sends a full set on every request.</summary>
    private static TithelyCredentials ForSample(TithelyCredentials credentials) => new TithelyCredentials
    {
        OrganizationId = credentials.OrganizationId.Length > 0 ? credentials.OrganizationId : "org_sample",
        PublicKey = "sample",
        PrivateKey = "sample",
    };

    private static TithelyApiClient CreateClient(bool live, bool sample, out HttpMessageHandler? handler)
    {
        handler = null;
        // The sample client needs no handler, so the out value stays null for the caller's
        // dispose.
        if (sample) return TithelyApiClient.CreateSample();
        handler = new HttpClientHandler();
        return new TithelyApiClient(handler, live ? TithelyApiClient.LiveRoot : TithelyApiClient.TestRoot);
    }

    private static async Task<bool> NotifyAsync(string reason)
    {
        // With no notice address, the call returns false, and the notice flag stays unset.
        string address = FormNoticeAddress.Current();
        if (address.Length == 0) return false;
        try
        {
            // The failure reason, trimmed, follows the standard body after a blank line.
            string body = Strings.Tithely_NoticeBody + (string.IsNullOrWhiteSpace(reason) ? string.Empty : "\r\n\r\n" + reason.Trim());
            return await BrevoEmail.Instance.SendChurchNotificationAsync(Strings.Tithely_NoticeSubject, new List<string> { address }, body).ConfigureAwait(true);
        }
        catch (Exception exception)
        {
            SimpleFileLogger.LogError("The Tithe.ly failure notice could not be sent.", exception);
            return false;
        }
    }

    private static TithelySyncOutcome Succeeded(int imported, int skipped, int unmatched, int reversed, int unknownFunds)
    {
        // The counts fill Tithely_SyncOk placeholders {0} to {4}, in the order imported, skipped,
        // unmatched, reversed, unknown funds.
        return new TithelySyncOutcome
        {
            Ok = true,
            Imported = imported,
            Skipped = skipped,
            Unmatched = unmatched,
            Reversed = reversed,
            UnknownFunds = unknownFunds,
            LastRunUtc = DateTime.UtcNow,
            Message = string.Format(CultureInfo.CurrentCulture, Strings.Tithely_SyncOk, imported, skipped, unmatched, reversed, unknownFunds),
        };
    }

    private static TithelySyncOutcome Failed(string message)
    {
        // All counts stay zero on failure.
        return new TithelySyncOutcome { Ok = false, Message = message, LastRunUtc = DateTime.UtcNow };
    }

    private static int? CurrentUserId()
    {
        var user = Security.UserContext.Current;
        // A user id of zero or less counts as no user.
        return user != null && user.UserId > 0 ? user.UserId : (int?)null;
    }

    /// <summary>
    /// Missing settings give an empty key, which makes ChurchIsHosted false.
    /// </summary>
    private static string HostedApiKey() => (HostedDatabaseSettings.Read()?.ApiKey ?? string.Empty).Trim();

    private static string KeysPath() => System.IO.Path.Combine(PrineZoDataFolder.MachineDirectory, KeysFileName);

    /// <summary>
    /// Null becomes empty, so callers can test Length without a null check.
    /// </summary>
    private static string Clean(string text) => (text ?? string.Empty).Trim();
}
