using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using PrineZo.Forms;
using PrineZo.Security;

namespace PrineZo;

/// <summary>
/// Keeps the update that <see cref="LorleVelUpdates"/> found, says where it may be offered, and
/// installs it after hours: inside the chosen window, with nobody signed in, the installer is
/// downloaded and proven, ready.json is written for the LorleVel update task, and the task is
/// started. The task (running as SYSTEM, see UpdateApplyMode) does the install.
/// </summary>
public static class UnattendedUpdate
{
    private static readonly object Gate = new();
    private static UpdateManifest? _pending;
    private static string _offered = string.Empty;
    private static System.Threading.Timer? _timer;
    private static int _staging;

    /// <summary>Raised (on any thread) when a new update is noted.</summary>
    public static event EventHandler? PendingChanged;

    public static UpdateManifest? Pending
    {
        get
        {
            lock (Gate)
            {
                return _pending;
            }
        }
    }

    public static void NotePending(UpdateManifest manifest)
    {
        if (manifest == null)
        {
            return;
        }
        lock (Gate)
        {
            if (_pending != null && _pending.Version >= manifest.Version)
            {
                return;
            }
            _pending = manifest;
        }
        PendingChanged?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>Only one offer of one version per run, whichever path asks first.</summary>
    public static bool TryClaimOffer(UpdateManifest manifest)
    {
        if (manifest == null)
        {
            return false;
        }
        lock (Gate)
        {
            if (string.Equals(_offered, manifest.VersionText, StringComparison.Ordinal))
            {
                return false;
            }
            _offered = manifest.VersionText;
            return true;
        }
    }

    /// <summary>Staff or an administrator is signed in on this screen.</summary>
    public static bool StaffSignedIn()
    {
        CurrentUser? user = UserContext.Current;
        return user != null && !PcDisplayHost.IsPublicRole && IdleSignOutPolicy.IsStaffRole(user.RoleName, user.IsAdmin);
    }

    /// <summary>This screen may ask about the update: signed-in staff on the staff desktop.</summary>
    public static bool MayPromptHere()
    {
        return StaffSignedIn() && !PcDisplayHost.IsPresentationRole && UserSettingsWriteGate.AllowsWrite;
    }

    /// <summary>Before anyone signs in, only the staff desktop's sign-in may offer the update.</summary>
    public static bool MayOfferBeforeSignIn()
    {
        return UserContext.Current == null
            && !PcDisplayHost.IsPublicRole
            && !PcDisplayHost.IsPresentationRole
            && UserSettingsWriteGate.AllowsWrite;
    }

    /// <summary>The sign-in window on screen, or null.</summary>
    public static Form? FindSignInForm()
    {
        foreach (Form form in Application.OpenForms)
        {
            if (form is FormLogin && !form.IsDisposed && form.Visible)
            {
                return form;
            }
        }
        return null;
    }

    public static void OfferOnSignInScreen(Form? signIn)
    {
        UpdateManifest? manifest = Pending;
        if (signIn == null || signIn.IsDisposed || manifest == null || !MayOfferBeforeSignIn())
        {
            return;
        }
        if (signIn.InvokeRequired)
        {
            signIn.BeginInvoke(new Action(() => OfferOnSignInScreen(signIn)));
            return;
        }
        if (TryClaimOffer(manifest))
        {
            LorleVelUpdates.OfferBeforeSignIn(signIn, manifest);
        }
    }

    public static void OfferAfterSignIn(Form owner)
    {
        UpdateManifest? manifest = Pending;
        if (owner == null || owner.IsDisposed || manifest == null || !MayPromptHere())
        {
            return;
        }
        if (TryClaimOffer(manifest))
        {
            LorleVelUpdates.OfferNow(owner, manifest);
        }
    }

    public static bool AutoInstallIsOn()
    {
        try
        {
            return Properties.Settings.Default.AutoUpdateAfterHours;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void ReadWindow(out TimeSpan start, out TimeSpan end)
    {
        string from = "02:00";
        string to = "04:00";
        try
        {
            from = Properties.Settings.Default.AutoUpdateWindowStart;
            to = Properties.Settings.Default.AutoUpdateWindowEnd;
        }
        catch (Exception)
        {
            // The default window stands.
        }
        start = UpdateWindow.ParseOr(from, "02:00");
        end = UpdateWindow.ParseOr(to, "04:00");
    }

    /// <summary>The installer put the LorleVel update task in place (its marker is in the program folder).</summary>
    public static bool TaskInstalled()
    {
        try
        {
            return File.Exists(UpdatePaths.TaskMarkerFile(AppDomain.CurrentDomain.BaseDirectory));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>Starts the after-hours check: first after five minutes, then every ten.</summary>
    public static void StartTimers()
    {
        lock (Gate)
        {
            if (_timer != null)
            {
                return;
            }
            _timer = new System.Threading.Timer(_ => Tick(), null, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(10));
        }
    }

    private static void Tick()
    {
        UpdateManifest? manifest = Pending;
        if (manifest == null || !AutoInstallIsOn() || UserContext.Current != null || !TaskInstalled())
        {
            return;
        }
        ReadWindow(out TimeSpan start, out TimeSpan end);
        if (!UpdateWindow.Contains(start, end, DateTime.Now.TimeOfDay))
        {
            return;
        }
        if (Interlocked.Exchange(ref _staging, 1) == 1)
        {
            return;
        }
        try
        {
            StageAndSignal(manifest);
        }
        catch (Exception ex)
        {
            SimpleFileLogger.WriteWarning("After-hours update: staging " + manifest.VersionText + " stopped.", ex);
        }
        finally
        {
            Interlocked.Exchange(ref _staging, 0);
        }
    }

    private static void StageAndSignal(UpdateManifest manifest)
    {
        Directory.CreateDirectory(UpdatePaths.SharedFolder);
        string installer = UpdatePaths.StagedInstaller(manifest.VersionText);
        StageResult staged = LorleVelUpdates.DownloadAndVerifyAsync(manifest, installer, CancellationToken.None).GetAwaiter().GetResult();
        if (staged != StageResult.Verified)
        {
            SimpleFileLogger.LogInfo("After-hours update: " + manifest.VersionText + " was not staged (" + staged + ").");
            return;
        }

        using Process current = Process.GetCurrentProcess();
        var signal = new UpdateReadySignal
        {
            Id = Guid.NewGuid().ToString("N"),
            Version = manifest.VersionText,
            Sha256 = manifest.Sha256,
            SessionId = current.SessionId,
            User = Environment.UserName,
            ProcessId = current.Id,
            WrittenUtc = DateTime.UtcNow,
            Reopen = new List<string> { string.Empty },
            Language = UpdateReadySignal.InstallerLanguage(CultureInfo.CurrentUICulture),
        };
        File.WriteAllText(UpdatePaths.ReadyFile, signal.ToJson());

        var start = new ProcessStartInfo
        {
            FileName = "schtasks.exe",
            Arguments = "/Run /TN \"" + UpdatePaths.TaskPath + "\"",
            UseShellExecute = false,
            CreateNoWindow = true,
        };
        using Process? task = Process.Start(start);
        task?.WaitForExit(15000);
        SimpleFileLogger.LogInfo("After-hours update: " + manifest.VersionText + " is staged and the update task was asked to install it.");
    }
}
