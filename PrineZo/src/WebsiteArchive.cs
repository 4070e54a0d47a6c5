/*
 * Fetches a whole-site archive from the church's WordPress plugin through WebsiteBackupClient and
 * saves it to a file. DownloadFullAsync checks that the plugin is ready, starts a full job, steps
 * it until its status reads ready, then pulls the archive in ranged pieces and appends them to
 * zipPath. Expected failures are logged and returned as a result with Ok false and a sentence for
 * the user, while cancellation is rethrown. Once a job has been started, its copy on the website
 * is deleted on the way out, whatever the outcome.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>Outcome of asking the WordPress plugin for a whole-site archive.</summary>
    public sealed class WebsiteArchiveResult
    {
        /// <summary>
        /// True only after the whole archive has been written.
        /// </summary>
        public bool Ok { get; init; }

        /// <summary>
        /// Set to zipPath on success; stays empty on failure.
        /// </summary>
        public string Path { get; init; } = "";

        /// <summary>
        /// A short sentence for the user, on success and on failure alike.
        /// </summary>
        public string Detail { get; init; } = "";
    }

    public static class WebsiteArchive
    {
        /// <summary>The most steps taken while waiting for the plugin to say ready.</summary>
        private const int StepLimit = 10_000;

        /// <summary>
        /// Downloads a complete archive of the church site: every file and the database,
        /// produced by the WordPress plugin in steps and read in one-mebibyte
        /// chunks, so the memory held at once does not depend on the size of the site. The
        /// finished archive is written to <paramref name="zipPath"/>.
        /// </summary>
        public static async Task<WebsiteArchiveResult> DownloadFullAsync(
            int churchId,
            string zipPath,
            IProgress<BackupProgress>? progress,
            CancellationToken cancellationToken,
            HttpMessageHandler? handler = null)
        {
            // Trailing slashes are removed so the client's routes join cleanly; a null address
            // counts as blank.
            var site = (ChurchTenantService.Instance.WordPressSiteUrl ?? "").Trim().TrimEnd('/');
            var login = ChurchWordPressCredentialStore.ReadForChurch(churchId);
            if (site.Length == 0)
            {
                SimpleFileLogger.LogWarning("Database copy: the church website address is blank, so the website was not included.");
                return Fail("The church website address is blank.");
            }
            if (login.Username.Length == 0 || string.IsNullOrWhiteSpace(login.AppPassword))
            {
                SimpleFileLogger.LogWarning("Database copy: the website sign-in is missing, so the website was not included.");
                return Fail("The website sign-in is missing.");
            }

            // Stays empty until the website starts a job, which tells the finally block whether
            // there is anything to delete.
            var jobId = "";
            // The whole job must finish within thirty minutes.
            var deadline = DateTime.UtcNow.AddMinutes(30);
            try
            {
                progress?.Report(new BackupProgress { Phase = "website", Detail = Strings.WebsiteBackup_Checking });
                var check = await WebsiteBackupClient.CheckAsync(
                        site, login.Username, login.AppPassword, handler, cancellationToken)
                    .ConfigureAwait(false);
                // An empty code means ready; any other code is logged and turned into a sentence
                // by ReadinessSentence.
                var gate = WebsiteBackupClient.ReadinessCode(check);
                if (gate.Length > 0)
                {
                    SimpleFileLogger.LogWarning("Database copy: the website plugin is not ready (" + gate + "), so the website was not included.");
                    return Fail(ReadinessSentence(gate));
                }

                var start = await WebsiteBackupClient.StartAsync(
                        site, login.Username, login.AppPassword, "full", handler, cancellationToken)
                    .ConfigureAwait(false);
                if (!start.Ok || start.JobId.Length == 0)
                {
                    SimpleFileLogger.LogWarning("Database copy: the website did not start the backup.");
                    return Fail("The website did not start the backup.");
                }
                jobId = start.JobId;

                // Step the website until the job is ready.
                var reply = start;
                // The reply from starting counts as the first status, so a job that is ready at
                // once skips stepping.
                var step = 0;
                // Stops on ready or after StepLimit steps; cancellation, the deadline and a failed
                // status are checked before each step request.
                while (step < StepLimit && !string.Equals(reply.JobStatus, "ready", StringComparison.Ordinal))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (DateTime.UtcNow > deadline)
                    {
                        SimpleFileLogger.LogWarning("Database copy: the website backup took too long.");
                        return Fail("The website backup took too long.");
                    }
                    if (string.Equals(reply.JobStatus, "failed", StringComparison.Ordinal))
                    {
                        SimpleFileLogger.LogWarning("Database copy: the website backup failed.");
                        return Fail("The website backup failed.");
                    }
                    reply = await WebsiteBackupClient.StepAsync(
                            site, login.Username, login.AppPassword, jobId, handler, cancellationToken)
                        .ConfigureAwait(false);
                    // The job is not lost on a slow step, so one bad step is not the end.
                    if (!reply.Ok && reply.Status == 0)
                    {
                        SimpleFileLogger.LogWarning("Database copy: the website stopped answering.");
                        return Fail("The website stopped answering.");
                    }
                    // Counts requests rather than successes, so repeated non-OK replies with a
                    // status still reach StepLimit.
                    step++;
                }
                // Reached when StepLimit runs out while the status is still not ready.
                if (!string.Equals(reply.JobStatus, "ready", StringComparison.Ordinal))
                {
                    SimpleFileLogger.LogWarning("Database copy: the website backup did not become ready.");
                    return Fail("The website backup did not become ready.");
                }

                // A bare file name has no folder part, so nothing is created for it.
                var folder = Path.GetDirectoryName(zipPath);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                // FileMode.Create truncates any earlier file at this path.
                using var output = new FileStream(
                    zipPath, FileMode.Create, FileAccess.Write, FileShare.None);
                long offset = 0;
                long total;
                // Example: for a 2.5 MiB archive, offsets run 0, 1 MiB, 2 MiB, then 2.5 MiB, which
                // equals the total and ends the loop.
                do
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Asks for one mebibyte from the current offset; if the website ignores the
                    // range, the client hands back everything from offset on at once.
                    var chunk = await WebsiteBackupClient
                        .DownloadAsync(
                            site, login.Username, login.AppPassword, jobId, offset, 1024 * 1024, handler, cancellationToken)
                        .ConfigureAwait(false);
                    if (!chunk.Ok)
                    {
                        SimpleFileLogger.LogWarning(
                            "Database copy: a piece of the website archive was not read. Status " +
                            chunk.Status.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".");
                        return Fail("A piece of the website archive was not read.");
                    }
                    // Total is taken from each piece, so the loop bound follows the latest reply.
                    total = chunk.Total;
                    // An empty chunk ends the loop, avoiding an endless loop on a website that
                    // stops sending; below the total it fails the download.
                    if (chunk.Bytes.Length == 0)
                    {
                        if (offset < total)
                        {
                            SimpleFileLogger.LogWarning("Database copy: the website archive ended before its full size.");
                            return Fail("The website archive ended before its full size.");
                        }
                        // An empty piece at or past the total, as a 416 reply gives, means the
                        // archive is complete.
                        break;
                    }
                    await output.WriteAsync(chunk.Bytes, cancellationToken).ConfigureAwait(false);
                    offset += chunk.Bytes.Length;
                } while (offset < total);

                return new WebsiteArchiveResult { Ok = true, Path = zipPath, Detail = "The website archive is ready." };
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown ahead of the general handler, so the caller sees it
                // instead of a failed result.
                throw;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Database copy: the website archive was not saved.", ex);
                return Fail("The website archive was not saved.");
            }
            finally
            {
                // Always tidy the scratch copy the plugin keeps, on success and on failure.
                if (jobId.Length > 0)
                {
                    try
                    {
                        // CancellationToken.None lets the delete go out even when the caller's
                        // token is already cancelled.
                        await WebsiteBackupClient.DeleteAsync(
                                site, login.Username, login.AppPassword, jobId, handler, CancellationToken.None)
                            .ConfigureAwait(false);
                    }
                    catch (Exception cleanup)
                    {
                        SimpleFileLogger.LogWarning("Database copy: the website job was not cleared.", cleanup);
                    }
                }
            }
        }

        /// <summary>
        /// Ok stays false and Path empty; only Detail is set.
        /// </summary>
        private static WebsiteArchiveResult Fail(string detail) =>
            new() { Detail = detail };

        /// <summary>Names why the website cannot make the archive.</summary>
        private static string ReadinessSentence(string code) =>
            code == "code:websitefreeplugin"
                ? "The website has the free plugin, which cannot make this backup."
                : code == "code:websiteplugin"
                    ? "The website plugin is missing or too old."
                    : code == "code:websitelogin" || code == "code:websiteadmin"
                        ? "The website sign-in was not accepted."
                        : "The website is not ready for a backup.";
    }
}
