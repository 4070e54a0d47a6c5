/*
 * Starts a background website-grant sync after schema preparation, but only when the placement
 * file names a hosted choice other than HostedPending and the stored secret has both an API key
 * and a website user. TryAfterSchema only decides and schedules the work, while ApplyAsync makes
 * the service call with a fifteen-second limit and logs a false result or any exception.
 */
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo;

/// <summary>
/// Re-grants a hosted system's website accounts right after its schema is prepared.
///
/// <para>A failure here is logged and does not stop the schema preparation.</para>
/// </summary>
public static class HostedWebsiteGrantSync
{
    [SupportedOSPlatform("windows")]
    public static void TryAfterSchema()
    {
        try
        {
            var placement = LocalDatabaseChoice.ReadTrimmedText(LocalDatabaseSettings.PlacementPath);
            // The pending check trims the placement and ignores case, so " hostedpending " also
            // returns here.
            if (!LocalDatabaseChoice.IsHostedChoice(placement) ||
                string.Equals(placement.Trim(), "HostedPending", StringComparison.OrdinalIgnoreCase)) return;

            var secret = HostedDatabaseSettings.Read();
            if (secret == null || string.IsNullOrWhiteSpace(secret.ApiKey) ||
                string.IsNullOrWhiteSpace(secret.WebsiteUser)) return;

            var key = secret.ApiKey;
            StartupSplash.Report(StartupSchemaCaption.Key("Website plugin grants"));
            StartupSteps.RunInBackground("Website plugin grants", () => ApplyAsync(key));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not start the website plugin grants.", ex);
        }
    }

    private static async Task ApplyAsync(string apiKey)
    {
        try
        {
            // When the fifteen seconds run out, the send throws and the exception lands in the
            // catch below instead of yielding false.
            using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(15));
            var ok = await HostedServiceClient.SyncWebsiteGrantsAsync(apiKey, cancel.Token).ConfigureAwait(false);
            if (!ok) SimpleFileLogger.LogError("The hosted service did not apply the website plugin grants.", null);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("Could not apply the website plugin grants.", ex);
        }
    }
}
