namespace PrineZo;

/// <summary>
/// Runs the regular database copy, with the website and Settings copies, when the saved plan says
/// one is due. Both copies use one Restic setup and one password.
/// </summary>
public static class ChurchBackupScheduler
{
    /// <summary>Runs whatever the saved plan says is due. Never throws up the screen, a missed copy
    /// is simply tried again at the next check.</summary>
    public static async System.Threading.Tasks.Task RunDueAsync(int churchId)
    {
        try
        {
            // Scheduled copies run only for an administrator, and other users leave the plan
            // untouched.
            if (PrineZo.Security.UserContext.Current?.IsAdmin != true)
            {
                return;
            }

            var settings = ResticBackupSettingsStore.Read(churchId);
            System.DateTime? lastRun = null;
            // Only a successful run counts as the last copy, so after a failure the plan treats
            // the copy as still due and tries again at the next check.
            if (System.DateTime.TryParse(settings.LastRunUtc, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.RoundtripKind, out var at)
                && string.Equals(settings.LastResult, "ok", System.StringComparison.Ordinal))
            {
                lastRun = at.ToLocalTime();
            }

            if (!ChurchBackupPlan.IsDue(settings, System.DateTime.Now, lastRun))
            {
                return;
            }

            // No automatic prompt here. If the church has not saved the private Backup/Restore
            // password on this computer, the pass logs a warning and skips the copy.
            var password = ChurchSecretStore.Read("restic-repo-password", churchId);
            // An empty password means nothing is saved, and the result is left unrecorded so the
            // copy is due again once a password is saved.
            if (password.Length == 0)
            {
                SimpleFileLogger.LogWarning(
                    "Database copy: the automatic backup did not run because the Backup/Restore password is not saved on this PC.");
                return;
            }

            var install = ResticLocator.FindInstalled();
            var executable = install.ExecutablePath;
            if (executable.Length == 0)
            {
                SimpleFileLogger.LogWarning(
                    "Database copy: the automatic backup did not run because restic.exe was not found.");
                return;
            }

            var tag = BackupTags.ForFrequency(settings.Frequency, System.DateTime.Now);
            // The same copy may add the website files and the Settings copy. They are
            // stored together, inside the protected database copy.
            var zip = string.Empty;
            var settingsFile = string.Empty;
            // Each temporary file name carries a new Guid, so two runs never share or overwrite a
            // file.
            var scope = settings.Scope;
            if (ChurchBackupPlan.IncludesWebsite(scope))
            {
                zip = System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    "lorlevel-website-" + System.Guid.NewGuid().ToString("N") + ".zip");
                var capture = await WebsiteCopy
                    .CaptureAsync(churchId, zip, ChurchTenantService.Instance.WordPressSiteUrl,
                        System.Threading.CancellationToken.None, null, null, null)
                    .ConfigureAwait(false);
                // A failed website capture drops only the website part when the database or the
                // settings copy is still asked for. It ends the run when the website was the only
                // part.
                if (!capture.Ok)
                {
                    zip = string.Empty;
                    if (!ChurchBackupPlan.IncludesChurch(scope) && !ChurchBackupPlan.IncludesApp(scope))
                    {
                        Remember(churchId, settings, tag, "failed");
                        return;
                    }
                }
            }

            if (ChurchBackupPlan.IncludesApp(scope))
            {
                settingsFile = System.IO.Path.Combine(
                    System.IO.Path.GetTempPath(),
                    "lorlevel-app-settings-" + System.Guid.NewGuid().ToString("N") + ".json");
                if (!SettingsBackup.TryWriteProtected(settingsFile, password))
                {
                    settingsFile = string.Empty;
                    // When the database or the website is still to be copied, the copy goes on
                    // without the settings file.
                    if (!ChurchBackupPlan.IncludesChurch(scope) && zip.Length == 0)
                    {
                        Remember(churchId, settings, tag, "failed");
                        return;
                    }
                }
            }

            // The finally removes the temporary website zip and settings file whether the copy
            // succeeds, fails or throws, because they hold church data outside the protected copy.
            try
            {
                var result = await ResticBackupService.BackupAsync(new ResticJob
                {
                    IsAdmin = true,
                    ChurchId = churchId,
                    Settings = settings,
                    Tag = tag,
                    PartTag = BackupTags.PartFor(scope),
                    Scope = scope,
                    ExtraFile = zip,
                    SettingsFile = settingsFile,
                    Password = password,
                    B2ApplicationKey = ChurchSecretStore.Read("restic-b2-application-key", churchId),
                    SftpPassword = ChurchSecretStore.Read("restic-sftp-password", churchId),
                    NetworkPassword = ChurchSecretStore.Read("restic-network-password", churchId),
                    Executable = executable,
                    ConnectionString = ChurchTenantService.Instance.ActiveConnectionString,
                }, System.Threading.CancellationToken.None).ConfigureAwait(false);
                // Saving the result with the tag lets the next pass judge from the stored time
                // whether a copy is due.
                Remember(churchId, settings, tag, result.Ok ? "ok" : "failed");
                if (!result.Ok)
                {
                    SimpleFileLogger.LogWarning("Database copy: the automatic backup did not finish. " + result.Detail);
                }
            }
            finally
            {
                TryDelete(zip);
                TryDelete(settingsFile);
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("Database copy: the automatic backup did not finish.", ex);
        }
    }

    /// <summary>Records when a scheduled copy finished so the next pass knows it has been made.</summary>
    private static void Remember(int churchId, ResticBackupSettings settings, string tag, string result)
    {
        settings.LastRunUtc = System.DateTime.UtcNow.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        settings.LastTag = tag;
        settings.LastResult = result;
        ResticBackupSettingsStore.TrySave(churchId, settings);
    }
    private static void TryDelete(string path)
    {
        try
        {
            // An empty path means that part was never made or was dropped, so there is nothing to
            // delete.
            if (path.Length > 0 && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
        catch (System.Exception ex)
        {
            SimpleFileLogger.LogWarning("Database copy: a temporary website file was left behind.", ex);
        }
    }
}
