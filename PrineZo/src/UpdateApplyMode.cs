using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.Json;
using System.Threading;

namespace PrineZo;

/// <summary>
/// Runs when PrineZo.exe is started as SYSTEM by the LorleVel update task with <c>--apply-update</c>
/// or <c>--reopen-after-update</c>. Started any other way, it does nothing.
///
/// The interactive copy only writes a request and exits. This copy checks the request and the
/// installer, closes LorleVel, hands the installer to the update waiter and later opens LorleVel
/// again in the session that asked for the update.
/// </summary>
public static class UpdateApplyMode
{
    /// <summary>
    /// How long the lead copy gets to close by itself before the install is given up as
    /// LeadStayedOpen: 3 minutes, which is 180000 ms passed to WaitForExit.
    /// </summary>
    static readonly TimeSpan LeadCloseWait = TimeSpan.FromMinutes(3);
    /// <summary>Older than this and the reopen file is treated as an install that stopped halfway.</summary>
    static readonly TimeSpan UnfinishedAfter = TimeSpan.FromMinutes(20);

    /// <summary>Returns true when args asked for either of the SYSTEM update modes.</summary>
    public static bool RunIfRequested(IReadOnlyList<string> args)
    {
        // Switches match case-insensitively anywhere in args. When both are given, the reopen
        // branch runs and Apply does not.
        bool apply = args.Any(a => string.Equals(a, "--apply-update", StringComparison.OrdinalIgnoreCase));
        bool reopen = args.Any(a => string.Equals(a, "--reopen-after-update", StringComparison.OrdinalIgnoreCase));
        if (!apply && !reopen) return false;

        try
        {
            // Returns true even when refusing, so the caller treats the switch as handled rather
            // than starting the app normally.
            if (!OperatingSystem.IsWindows() || !RunningAsSystem())
            {
                SimpleFileLogger.WriteWarning("PrineZo.exe " + (apply ? "--apply-update" : "--reopen-after-update") +
                    " only runs from the LorleVel update task as SYSTEM. Nothing was done.");
                return true;
            }

            string program = ProgramFolder();
            // The task runs from the installed copy. Anywhere else it is a mistake -- refuse rather
            // than lifting protection off a folder someone else owns.
            if (!IsUnderProgramFiles(program))
            {
                return true;
            }

            // The folder is created before the logger is pointed at it, so the first warning has
            // somewhere to go.
            Directory.CreateDirectory(UpdatePaths.TaskLogFolder(program));
            SimpleFileLogger.UseFolder(UpdatePaths.TaskLogFolder(program));

            if (reopen)
            {
                // With onlyUnfinished false, every folder that has reopen.json and no reopened.txt
                // is reopened, whatever its age.
                ReopenWaiting(program, onlyUnfinished: false);
                return true;
            }

            Apply(program);
        }
        catch (Exception ex)
        {
            // Any exception ends the run here and still returns true, so a failed task never falls
            // through into a normal start.
            SimpleFileLogger.WriteWarning("The LorleVel update task stopped. Nothing else was done.", ex);
        }
        return true;
    }

    static void Apply(string program)
    {
        // Open LorleVel again after any install that stopped halfway before looking at a new request.
        ReopenWaiting(program, onlyUnfinished: true);
        // This runs after the reopen step, so folders it just marked as reopened count as finished
        // and are deleted once older than an hour.
        CleanOldStaging(program);

        string ready = UpdatePaths.ReadyFile;
        if (!File.Exists(ready))
        {
            // No request: nothing is waiting on this PC.
            return;
        }

        // The request must be an ordinary file before SYSTEM reads it.
        if (!SharedFolderIsPlain(out var whyRefused))
        {
            SimpleFileLogger.WriteWarning("Update task: " + whyRefused + " Nothing was installed.");
            return;
        }
        string raw = File.ReadAllText(ready);
        // Any refusal is logged, and the request file is left in place.
        if (!UpdateReadySignal.TryRead(raw, DateTime.UtcNow, out var signal, out string whyUnusable) || signal == null)
        {
            SimpleFileLogger.WriteWarning("Update task: the update request was refused. " + whyUnusable + " Nothing was installed.");
            return;
        }

        // The same signal can arrive twice: once from the waiting interactive copy and once from the
        // scheduled task. Record it so only one of them installs.
        if (!MarkHandled(program, signal.Id))
        {
            return;
        }

        SimpleFileLogger.LogInfo("Update task: " + signal.User + " (session " + signal.SessionId + ") asked for LorleVel " +
                                 signal.Version + ". Signal " + signal.Id + ".");

        UpdateManifest manifest;
        try
        {
            // This is a synchronous wait. Only offline errors are caught here; any other exception
            // reaches the catch in RunIfRequested.
            manifest = LorleVelUpdates.FetchManifestAsync().GetAwaiter().GetResult();
        }
        catch (Exception ex) when (LorleVelUpdates.IsOfflineError(ex))
        {
            // The normal case on an offline PC. Do nothing and try again next night.
            Finish(program, signal, state: "offline", detail:
                "latest.json could not be reached. Nothing was installed. LorleVel tries again next night.", ex);
            return;
        }
        if (manifest == null)
        {
            Finish(program, signal, state: "not-verified", detail:
                "latest.json could not be read. Nothing was installed.");
            return;
        }
        // The manifest must name exactly the requested version, ignoring case, so a newer
        // latest.json never installs something nobody asked for.
        if (!string.Equals(manifest.VersionText, signal.Version, StringComparison.OrdinalIgnoreCase))
        {
            Finish(program, signal, state: "not-verified", detail:
                "latest.json names " + manifest.VersionText + ", not " + signal.Version + ". Nothing was installed.");
            return;
        }

        var installed = LorleVelUpdates.CurrentVersion();
        // Stops when the installed version is already equal to or newer than the manifest version.
        if (!UpdateManifest.IsNewer(installed, manifest.Version))
        {
            Finish(program, signal, state: "skipped", detail:
                "LorleVel " + installed + " is already installed. Nothing was installed.");
            return;
        }

        string shared = UpdatePaths.StagedInstaller(manifest.VersionText);
        if (!File.Exists(shared))
        {
            Finish(program, signal, state: "skipped", detail:
                "The checked installer is not in " + UpdatePaths.SharedFolder + ". Nothing was installed.");
            return;
        }
        // The installer gets the same path check as the request file before SYSTEM copies it.
        if (!PrivilegedPathGuard.IsSafeFileBelow(CommonRoot, shared, out var whyShared))
        {
            Finish(program, signal, state: "skipped", detail:
                "The checked installer was not read. " + whyShared + " Nothing was installed.");
            return;
        }

        string protectedDir = UpdatePaths.ProtectedRoot(program);
        // A new random folder is used for each attempt. The "N" format gives 32 hex digits without
        // dashes.
        string stage = Path.Combine(protectedDir, Guid.NewGuid().ToString("N"));
        string installer = Path.Combine(stage, UpdateManifest.InstallerFileName(manifest.VersionText));
        try
        {
            CreatePrivateFolder(stage);
            // Copied once: the SHA-256 and the publisher check below must look at the same bytes Setup
            // will run, which a second read from the shared folder could not guarantee.
            CopyLocked(shared, installer);
        }
        catch (Exception ex)
        {
            DeleteFolder(stage);
            Finish(program, signal, state: "skipped", detail:
                "The installer could not be copied into " + protectedDir + ". Nothing was installed.", ex);
            return;
        }

        // Hashed from the protected copy, not from the shared file, so the bytes checked are the
        // bytes Setup runs.
        string actualSha = UpdateHash.FileSha256(installer);
        if (!UpdateHash.Matches(manifest.Sha256, actualSha))
        {
            DeleteFolder(stage);
            Finish(program, signal, state: "not-verified", detail:
                "The installer SHA-256 did not match latest.json. It was deleted and nothing was installed.");
            return;
        }

        // The same publisher as the copy already running as SYSTEM, not merely "signed".
        string publisher = AuthenticodePublisher.SubjectOf(installer);
        string self = AuthenticodePublisher.SubjectOf(Environment.ProcessPath);
        if (!AuthenticodePublisher.SamePublisher(self, publisher))
        {
            DeleteFolder(stage);
            Finish(program, signal, state: "not-verified", detail:
                "The installer is not signed by the same publisher as the installed PrineZo.exe. It was deleted and nothing was installed.");
            return;
        }
        SimpleFileLogger.LogInfo("Update task: " + Path.GetFileName(installer) + " passed the SHA-256 and publisher checks (" + publisher + ").");

        // Never pull the rug out from under another person's signed-in copy.
        var others = LorleVelProcesses().Where(p => p.SessionId != signal.SessionId).Select(p => p.SessionId).Distinct().ToList();
        if (others.Count > 0)
        {
            DeleteFolder(stage);
            Finish(program, signal, state: "skipped", detail:
                "LorleVel is open in another Windows session (" + string.Join(", ", others) + "). Nothing was installed. LorleVel tries again next night.");
            return;
        }

        // Written before anything closes, so the reopen step knows which session to come back to.
        File.WriteAllText(Path.Combine(stage, "reopen.json"), signal.ToJson());

        WriteStatus(program, signal, "closing", "Closing LorleVel to install " + manifest.VersionText + ".");
        var closed = CloseLorleVel(signal);
        if (closed == CloseResult.LeadStayedOpen)
        {
            // The signed-in copy did not close. Installing under it would leave it running with
            // outdated files.
            DeleteFolder(stage);
            Finish(program, signal, state: "skipped", detail:
                "LorleVel stayed open because something was in use. Nothing was installed. LorleVel tries again next night.");
            return;
        }
        if (closed == CloseResult.NotAllClosed)
        {
            // A copy is still running. Replacing PrineZo.exe under it can fail, so stop without
            // installing and open the closed copies again.
            ReopenFolder(stage);
            Finish(program, signal, state: "skipped", detail:
                "A LorleVel display copy did not close. Nothing was installed. LorleVel was opened again.");
            return;
        }

        string setupLog = Path.Combine(stage, "setup.log");
        string setupArgs = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART /NORESTARTAPPLICATIONS " +
                           "/LANG=" + signal.Language + " \"/LOG=" + setupLog + "\" /LORLEVELREOPEN=1";

        WriteStatus(program, signal, "installing", "Installing " + manifest.VersionText + ".");
        string exeToUnlock = Environment.ProcessPath ?? Path.Combine(program, "PrineZo.exe");
        // On success the folder keeps reopen.json with no marker. LorleVel is then reopened by the
        // reopen mode, or by the unfinished check once the file is 20 minutes old.
        if (!UpdateInstallerHandoff.Start(installer, setupArgs, exeToUnlock, stage, false, stage))
        {
            // Nothing is replaced, so the copies opened again are still running the installed version.
            ReopenFolder(stage);
            Finish(program, signal, state: "failed", detail:
                "The update waiter did not start. LorleVel was opened again on " + installed + ".");
            return;
        }

        SimpleFileLogger.LogInfo("Update task: handed " + installer + " to the update waiter. This copy is closing so Setup can replace PrineZo.exe.");
    }

    /// <summary>
    /// Opens LorleVel again for every session left closed, including after an install that died halfway.
    /// <paramref name="onlyUnfinished"/> leaves a brand-new install alone until it has had time to finish.
    /// </summary>
    static void ReopenWaiting(string program, bool onlyUnfinished)
    {
        string protectedDir = UpdatePaths.ProtectedRoot(program);
        if (!Directory.Exists(protectedDir))
        {
            return;
        }

        foreach (string folder in Directory.GetDirectories(protectedDir))
        {
            string reopen = Path.Combine(folder, "reopen.json");
            if (!File.Exists(reopen) || File.Exists(Path.Combine(folder, "reopened.txt")))
            {
                continue;
            }
            if (onlyUnfinished)
            {
                // For example, with reopen.json written at 02:00, a run at 02:15 skips the folder
                // and a run at 02:25 reopens it.
                bool tooNew = DateTime.UtcNow - File.GetLastWriteTimeUtc(reopen) < UnfinishedAfter;
                // A recent folder or a running Setup is an install still in progress.
                if (tooNew || InstallerIsRunning())
                {
                    continue;
                }
                SimpleFileLogger.WriteWarning("Update task: an install from " + folder + " did not open LorleVel again. Opening it now.");
            }
            ReopenFolder(folder);
        }
    }

    /// <summary>
    /// The marker is written before anything is launched. A second call, even after a crash partway
    /// through, never launches twice.
    /// </summary>
    static void ReopenFolder(string folder)
    {
        string program = ProgramFolder();
        string marker = Path.Combine(folder, "reopened.txt");
        if (File.Exists(marker))
        {
            return;
        }
        File.WriteAllText(marker, DateTime.UtcNow.ToString("o"));

        string reopenFile = Path.Combine(folder, "reopen.json");
        UpdateReadySignal? signal = null;
        try
        {
            signal = JsonSerializer.Deserialize<UpdateReadySignal>(File.ReadAllText(reopenFile));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.WriteWarning("Update task: the reopen plan in " + folder + " could not be read.", ex);
        }

        if (signal != null)
        {
            string exe = Environment.ProcessPath ?? Path.Combine(ProgramFolder(), "PrineZo.exe");
            // When Reopen is null, nothing is launched, but the status and setup log are still
            // recorded.
            foreach (string arguments in signal.Reopen ?? new())
            {
                // Only exact, known switches. A signal file on a shared folder is not allowed to
                // open something arbitrary as the signed-in user.
                if (!UpdateReadySignal.AllowedReopenArguments.Contains(arguments ?? "", StringComparer.Ordinal))
                {
                    SimpleFileLogger.WriteWarning("Update task: refused to open LorleVel with \"" + arguments + "\".");
                    continue;
                }
                if (SessionLauncher.Launch(signal.SessionId, signal.User, exe, arguments ?? "", out var error))
                {
                    SimpleFileLogger.LogInfo("Update task: opened LorleVel " + (string.IsNullOrEmpty(arguments) ? "(Staff)" : arguments) +
                                             " for " + signal.User + " in session " + signal.SessionId + ".");
                }
                else
                {
                    SimpleFileLogger.WriteWarning("Update task: LorleVel could not be opened again for " + signal.User + ". " + error);
                }
            }
            // Checking the installed version is the real test of whether the install finished.
            var version = LorleVelUpdates.CurrentVersion();
            // The install counts only when the target parses and the installed version is not
            // older. An unparsable version is reported as failed.
            bool installed = UpdateManifest.TryVersion(signal.Version, out var target) && !UpdateManifest.IsNewer(version, target);
            if (installed)
            {
                Finish(program, signal, "installed", "LorleVel " + version + " is installed and open again.");
            }
            else
            {
                Finish(program, signal, "failed", "The install of " + signal.Version + " did not finish. LorleVel " +
                                                  (version?.ToString() ?? "") + " is open again. See the setup log in the Logs folder.");
            }
            KeepSetupLog(folder, signal.Version);
        }

        // The installer is removed even when the plan could not be read. In that case the file
        // name is built from an empty version.
        TryDelete(Path.Combine(folder, UpdateManifest.InstallerFileName(signal?.Version ?? "")));
    }

    /// <summary>Finished folders older than an hour are deleted; unfinished ones are left for the reopen step.</summary>
    static void CleanOldStaging(string program)
    {
        string protectedDir = UpdatePaths.ProtectedRoot(program);
        if (!Directory.Exists(protectedDir))
        {
            return;
        }
        foreach (string folder in Directory.GetDirectories(protectedDir))
        {
            bool unfinished = File.Exists(Path.Combine(folder, "reopen.json")) && !File.Exists(Path.Combine(folder, "reopened.txt"));
            // Age is taken from the folder's creation time. Unfinished folders are kept however
            // old they are.
            if (!unfinished && DateTime.UtcNow - Directory.GetCreationTimeUtc(folder) > TimeSpan.FromHours(1))
            {
                DeleteFolder(folder);
            }
        }
    }

    enum CloseResult
    {
        Closed,
        /// <summary>The lead copy was answered and did not close. Proceeding would replace files under it.</summary>
        LeadStayedOpen,
        /// <summary>Closing was attempted but a copy is still running.</summary>
        NotAllClosed
    }

    static CloseResult CloseLorleVel(UpdateReadySignal signal)
    {
        try
        {
            // ArgumentException means the id no longer exists. InvalidOperationException covers a
            // process that has already exited.
            using var lead = Process.GetProcessById(signal.ProcessId);
            // The id may now belong to another program or session, so name and session are checked
            // before waiting on it.
            if (IsLorleVel(lead) && lead.SessionId == signal.SessionId &&
                !lead.WaitForExit((int)LeadCloseWait.TotalMilliseconds))
            {
                return CloseResult.LeadStayedOpen;
            }
        }
        catch (ArgumentException)
        {
        }
        catch (InvalidOperationException)
        {
        }

        // Every copy in the session is closed, not only the lead one.
        Thread.Sleep(3000);
        // Up to 15 rounds of killing with 2 s pauses, after a 3 s start, gives about 33 s before
        // the result is NotAllClosed.
        for (int attempt = 0; attempt < 15; attempt++)
        {
            var copies = LorleVelProcesses().Where(p => p.SessionId == signal.SessionId).ToList();
            if (copies.Count == 0)
            {
                return CloseResult.Closed;
            }
            foreach (Process copy in copies)
            {
                try
                {
                    SimpleFileLogger.LogInfo("Update task: closing LorleVel display copy " + copy.Id + ".");
                    copy.Kill();
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogInfo("Update task: copy " + copy.Id + " could not be closed. " + ex.Message);
                }
                finally
                {
                    copy.Dispose();
                }
            }
            Thread.Sleep(2000);
        }
        return LorleVelProcesses().Any(p => p.SessionId == signal.SessionId) ? CloseResult.NotAllClosed : CloseResult.Closed;
    }

    static List<Process> LorleVelProcesses()
    {
        int self = Environment.ProcessId;
        // This process is also named PrineZo, so it is excluded by id to avoid counting or
        // killing itself.
        return Process.GetProcessesByName("PrineZo").Where(p => p.Id != self).ToList();
    }

    static bool IsLorleVel(Process process)
    {
        try { return string.Equals(process.ProcessName, "PrineZo", StringComparison.OrdinalIgnoreCase); }
        catch (InvalidOperationException) { return false; }
    }

    /// <summary>Setup is already running, so neither a finished install nor a vanished one.</summary>
    static bool InstallerIsRunning()
    {
        Process[] all = Process.GetProcesses();
        try
        {
            return all.Any(p =>
            {
                try { return p.ProcessName.StartsWith("LorleVel-Setup", StringComparison.OrdinalIgnoreCase); }
                catch (InvalidOperationException) { return false; }
            });
        }
        finally
        {
            foreach (Process p in all)
            {
                p.Dispose();
            }
        }
    }

    /// <summary>
    /// FileShare.Read keeps an antivirus scan or the indexer from holding the file for a few seconds.
    /// The SHA-256 check that follows catches a copy that ended up truncated.
    /// </summary>
    static void CopyLocked(string source, string destination)
    {
        // CreateNew, not Create: a random folder name would not normally repeat, but where a copy
        // already exists there must stop rather than write over it.
        using var from = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
        // FileShare.None keeps any other writer out while the copy is made.
        using var to = new FileStream(destination, FileMode.CreateNew, FileAccess.Write, FileShare.None);
        from.CopyTo(to);
        // Flushed to disk before the hash is read back from the file.
        to.Flush(flushToDisk: true);
    }

    static void KeepSetupLog(string folder, string version)
    {
        try
        {
            string log = Path.Combine(folder, "setup.log");
            if (!File.Exists(log))
            {
                return;
            }
            string dest = Path.Combine(UpdatePaths.TaskLogFolder(ProgramFolder()),
                "LorleVel-update-" + version + "-" + DateTime.Now.ToString("yyyyMMdd-HHmm", System.Globalization.CultureInfo.InvariantCulture) + ".log");
            // Setup may still hold the log open, so take a copy rather than moving it.
            using var from = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            // The name carries the local time to the minute. A second copy in the same minute and
            // version overwrites the first, because of FileMode.Create.
            using var to = new FileStream(dest, FileMode.Create, FileAccess.Write, FileShare.None);
            from.CopyTo(to);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("Update task: the setup log could not be copied to the Logs folder. " + ex.Message);
        }
    }

    static void Finish(string program, UpdateReadySignal signal, string state, string detail, Exception? ex = null)
    {
        WriteStatus(program, signal, state, detail);
        // A finished install is information; every other outcome is a warning.
        if (state == "installed")
        {
            SimpleFileLogger.LogInfo("Update task: " + detail);
        }
        else
        {
            SimpleFileLogger.WriteWarning("Update task: " + detail + " Signal " + signal.Id + ", PC " + Environment.MachineName + ".", ex);
        }
    }

    static void WriteStatus(string program, UpdateReadySignal signal, string state, string detail)
    {
        try
        {
            Directory.CreateDirectory(UpdatePaths.ProtectedRoot(program));
            var status = new UpdateTaskStatus
            {
                Id = signal.Id,
                State = state,
                Version = signal.Version,
                Detail = detail,
                Utc = DateTime.UtcNow
            };
            string path = UpdatePaths.StatusFile(program);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, status.ToJson());
            // Written to .tmp and then moved, so a reader sees either the old status or the whole
            // new one.
            File.Move(tmp, path, overwrite: true);
        }
        catch (Exception ex)
        {
            // It is only read by the next interactive copy, which has its own network path.
            SimpleFileLogger.LogInfo("Update task: the status file could not be written. " + ex.Message);
        }
    }

    /// <summary>
    /// The update request has to be an ordinary file below the common application data folder
    /// before SYSTEM acts on it. A link there would change which file SYSTEM reads.
    /// </summary>
    static bool SharedFolderIsPlain(out string why)
    {
        if (!PrivilegedPathGuard.IsSafeFileBelow(CommonRoot, UpdatePaths.ReadyFile, out why))
        {
            why = "The update request was not read. " + why;
            return false;
        }
        return true;
    }

    static string CommonRoot => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

    /// <summary>
    /// Empty before the installer is copied in, and limited to SYSTEM and this machine's
    /// administrators, so no other account can write into the folder Setup later runs from.
    /// </summary>
    static void CreatePrivateFolder(string folder)
    {
        Directory.CreateDirectory(folder);
        string icacls = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "icacls.exe");
        var start = new ProcessStartInfo
        {
            FileName = icacls,
            // The SYSTEM and Administrators SIDs, which every Windows machine has.
            Arguments = "\"" + folder + "\" /inheritance:r /grant:r *S-1-5-18:(OI)(CI)F *S-1-5-32-544:(OI)(CI)F",
            UseShellExecute = false,
            CreateNoWindow = true
        };
        using (Process? proc = Process.Start(start))
        {
            if (proc == null || !proc.WaitForExit(30000) || proc.ExitCode != 0)
            {
                throw new IOException("The install folder could not be limited to SYSTEM and administrators.");
            }
            // Checked after the permissions are applied, so anything found was written before the
            // folder was locked.
            if (Directory.EnumerateFileSystemEntries(folder).Any())
            {
                // Something else got into the folder first; its files must not be used.
                throw new IOException("The new install folder was not empty.");
            }
        }
    }

    /// <summary>
    /// One install per signal id. The last 50 handled ids are kept.
    /// </summary>
    static bool MarkHandled(string program, string id)
    {
        string path = UpdatePaths.HandledFile(program);
        Directory.CreateDirectory(UpdatePaths.ProtectedRoot(program));
        var ids = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Length > 0).ToList() : new List<string>();
        if (ids.Contains(id, StringComparer.Ordinal))
        {
            return false;
        }
        ids.Add(id);
        // Keeps the newest 50. With 51 ids, the oldest one is skipped.
        File.WriteAllLines(path, ids.Skip(Math.Max(0, ids.Count - 50)));
        return true;
    }

    public static bool IsUnderProgramFiles(string program)
    {
        // Both sides end with a separator, so "C:\Program FilesX\app" does not match the prefix
        // "C:\Program Files\".
        string full = Path.GetFullPath(program).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        foreach (var folder in new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 })
        {
            string root = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(root))
            {
                continue;
            }
            string under = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The root itself is not an install, so "Program Files" on its own does not count.
            if (full.StartsWith(under, StringComparison.OrdinalIgnoreCase) && full.Length > under.Length)
            {
                return true;
            }
        }
        return false;
    }

    static string ProgramFolder()
    {
        string? exe = Environment.ProcessPath;
        // Falls back to the base directory when the process path or its folder is unavailable.
        string folder = string.IsNullOrEmpty(exe) ? AppContext.BaseDirectory : Path.GetDirectoryName(exe) ?? AppContext.BaseDirectory;
        return Path.GetFullPath(folder);
    }

    static bool RunningAsSystem()
    {
        using var identity = WindowsIdentity.GetCurrent();
        return identity.IsSystem;
    }

    static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("Update task: " + path + " could not be removed. " + ex.Message);
        }
    }

    static void DeleteFolder(string folder)
    {
        try
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, recursive: true);
            }
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogInfo("Update task: " + folder + " could not be removed. " + ex.Message);
        }
    }
}
