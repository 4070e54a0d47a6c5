using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>What a copy of the church website leaves out.</summary>
    public static class WebsiteZip
    {
        /// <summary>
        /// Folders that only hold caches, update scratch space, other backup plugins' archives or
        /// version-control data, relative to the site's root.
        /// </summary>
        private static readonly string[] SkippedFolders =
        {
            "wp-content/cache",
            "wp-content/upgrade",
            "wp-content/upgrade-temp-backup",
            "wp-content/updraft",
            "wp-content/ai1wm-backups",
            "wp-content/backups-dup-lite",
        };

        /// <summary>
        /// True when a path (relative to the site's root, with / or \) is left out of the copy: a
        /// skipped folder or anything in it, or a .git or .svn folder anywhere.
        /// </summary>
        public static bool Skip(string relativePath)
        {
            string path = (relativePath ?? string.Empty).Replace('\\', '/').Trim('/');
            if (path.Length == 0) return false;
            foreach (string part in path.Split('/'))
            {
                if (string.Equals(part, ".git", StringComparison.OrdinalIgnoreCase) || string.Equals(part, ".svn", StringComparison.OrdinalIgnoreCase)) return true;
            }
            foreach (string folder in SkippedFolders)
            {
                if (string.Equals(path, folder, StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Captures the church website into one zip for the database copy. With the plugin (the
    /// default, and the only way for hosts that need no sign-in) the plugin makes the archive of
    /// the files and the database; otherwise the site's files are read over the saved SFTP sign-in.
    /// </summary>
    public static class WebsiteCopy
    {
        public static async Task<WebsiteArchiveResult> CaptureAsync(
            int churchId,
            string zipPath,
            string? siteUrl,
            CancellationToken cancellationToken,
            IProgress<BackupProgress>? progress = null,
            HttpMessageHandler? handler = null,
            IWebsiteFiles? files = null)
        {
            WebsiteSftpSettings settings = WebsiteSftpSettingsStore.Read(churchId);
            WebsiteHostChoice? host = WebsiteHostCatalog.Find(settings.HostId);
            bool sftp = !settings.UsePlugin && host != null && host.NeedsSignIn
                && settings.Server.Trim().Length > 0 && settings.UserName.Trim().Length > 0;
            if (!sftp)
            {
                if (string.IsNullOrWhiteSpace(siteUrl))
                {
                    SimpleFileLogger.LogWarning("Database copy: the church website address is blank, so the website was not included.");
                    return new WebsiteArchiveResult { Detail = "The church website address is blank." };
                }
                return await WebsiteArchive.DownloadFullAsync(churchId, zipPath, progress, cancellationToken, handler).ConfigureAwait(false);
            }

            WebsiteSftpLogin login = new WebsiteSftpLogin
            {
                Host = settings.Server.Trim(),
                Port = settings.Port,
                User = settings.UserName.Trim(),
                Password = WebsiteSftpSettingsStore.PasswordFor(churchId, settings),
                KeyPath = settings.KeyPath ?? string.Empty
            };
            IWebsiteFiles remote = files ?? new SshWebsiteFiles();
            string folder = Path.Combine(Path.GetTempPath(), "lorlevel-website-" + Guid.NewGuid().ToString("N"));
            try
            {
                progress?.Report(new BackupProgress { Phase = "website", Detail = Strings.WebsiteBackup_Checking });
                WebsiteSftpOutcome found = await Task.Run(() => WebsiteSftpWork.Test(login, remote), cancellationToken).ConfigureAwait(false);
                if (!found.Ok)
                {
                    SimpleFileLogger.LogWarning("Website copy: the website was not reached over SFTP (" + found.Code + "), so the website was not included.");
                    return new WebsiteArchiveResult { Detail = "The website was not reached over SFTP." };
                }
                progress?.Report(new BackupProgress { Phase = "website", Detail = Strings.WebsiteBackup_PhaseFiles });
                await Task.Run(() => remote.DownloadTree(found.Folder, folder, cancellationToken), cancellationToken).ConfigureAwait(false);
                string? parent = Path.GetDirectoryName(zipPath);
                if (!string.IsNullOrEmpty(parent)) Directory.CreateDirectory(parent);
                if (File.Exists(zipPath)) File.Delete(zipPath);
                ZipFile.CreateFromDirectory(folder, zipPath);
                return new WebsiteArchiveResult { Ok = true, Path = zipPath, Detail = "The website files are copied." };
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Website copy: the website files were not copied. " + ex.GetType().Name);
                return new WebsiteArchiveResult { Detail = "The website files were not copied." };
            }
            finally
            {
                // A connection this method opened is closed here; one the caller passed stays theirs.
                if (files == null) remote.Dispose();
                // The unpacked files include wp-config.php, so they never stay behind.
                try
                {
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
