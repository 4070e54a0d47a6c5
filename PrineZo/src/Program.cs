using PrineZo.Forms;
using PrineZo.Models;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrineZo.Properties;
using PrineZo.Security;

namespace PrineZo
{
    static class Program
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(
            uint uiAction,
            uint uiParam,
            IntPtr pvParam,
            uint fWinIni);

        /// <summary>
        /// Sets the mouse-wheel scroll amount to 50 lines for the whole Windows session, not just
        /// this process. The change is written to the user profile and broadcast to every open
        /// window, so it stays after LorleVel exits. The return value is not checked.
        /// </summary>
        private static void ForceOldThickScrollBars()
        {
            const uint SPI_SETWHEELSCROLLLINES = 0x0069;
            const uint SPIF_UPDATEINIFILE = 0x0001;
            const uint SPIF_SENDCHANGE = 0x0002;

            // 50u travels in uiParam; for this action pvParam is unused and passes IntPtr.Zero.
            SystemParametersInfo(
                SPI_SETWHEELSCROLLLINES,
                50u,
                IntPtr.Zero,
                SPIF_UPDATEINIFILE | SPIF_SENDCHANGE);
        }

        [STAThread]
        static void Main()
        {
            try
            {
                // This has to run before any window handle exists, or it throws
                // InvalidOperationException. The catch below logs that case and carries on with
                // the default mode.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            }
            catch (InvalidOperationException setModeError)
            {
                // The logger may not be ready this early. A failed write is swallowed so a logging
                // problem cannot stop startup.
                try
                {
                    SimpleFileLogger.LogWarning(
                        "LorleVel could not set the thread exception mode because a window already existed. Startup continues.",
                        setModeError);
                }
                catch { }
            }
            // Last fence for exceptions that escape the app, so a crash leaves something in the log.
            AppDomain.CurrentDomain.UnhandledException += OnBackgroundException;
            Application.ThreadException += OnUiThreadException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;

            string[] commandArgs = Environment.GetCommandLineArgs();

            // A switch for the updater (see LorleVelUpdates). Returns before the licence check.
            if (UpdateApplyMode.RunIfRequested(commandArgs)) { return; }

            // A switch for the automated check. Returns before the licence gate, the tenant state and the
            // update worker, since it answers no tenant.
            if (ScreenCheckRunner.RunIfRequested(commandArgs)) { return; }

            // A test launch: say so on every window, and bring the canned data in.
            if (TestRun.HasSwitch(commandArgs) || TestWalk.HasSwitch(commandArgs))
            {
                TestRun.Arm();
                TestModeBanner.WatchOpenForms();
            }

            // Storage layer cannot show its own dialogs, so the warning hook is wired here.
            PrineZoDataFolder.Warning =
                message => SimpleFileLogger.LogWarning(message, null);

            // Picked up before anything touches a control.
            UiFreezeRestart.WaitIfAsked(commandArgs);

            ApplicationConfiguration.Initialize();

            if (StartupSplash.ShouldShow(commandArgs)) { StartupSplash.Open(commandArgs); }

            try
            {
                StartupSplash.Report("Splash_LoadingSettings");

                UserSettingsWriteGate.NoteArguments(commandArgs);

                // The settings upgrade runs only in a process allowed to write settings, so a
                // second copy never copies or saves the older config. UpgradeRequired is cleared
                // and saved in the same step, so the upgrade happens once per new settings
                // version.
                if (Settings.Default.UpgradeRequired && UserSettingsWriteGate.AllowsWrite)
                {
                    // Settings.Upgrade() reads the older version's config.
                    bool hadPreviousConfig = PresentationSoftware.HasPreviousUserConfig();
                    Settings.Default.Upgrade();
                    // Chosen after Upgrade(), so Choose sees the carried-forward
                    // PresentationSoftware and OpenLpPath values.
                    Settings.Default.PresentationSoftware =
                        PresentationSoftware.Choose(
                            Settings.Default.PresentationSoftware,
                            hadPreviousConfig,
                            Settings.Default.OpenLpPath);
                    Settings.Default.UpgradeRequired = false;
                    Settings.Default.Save();
                }

                // Taken after any upgrade save, so the baseline already includes the upgraded
                // values.
                UserSettingsWriteGate.CaptureBaseline();
                GraphicsDeviceSession.ApplySavedPreference();

                // Looks for a new LorleVel and prepares the download before the sign-in screen opens.
                LorleVelUpdates.BeginStartupCheck();

                // Prepared here, before the MailOutbox work runs.
                KioskOnScreenKeyboard.PrepareForStartup();

                // EmailHost, EmailPort, EmailUser and EmailPass are no longer used. Drop them here, once,
                // before anything reads the saved values.
                RetiredEmailSettings.DropFromCurrentUserConfig();

                PresentationSoftware.EnsureSaved();
                ChurchDefaultFolders.EnsureInstalled();
                AppLanguage.ApplySaved();
                KoreanUiFont.Install();
                StartupSplash.ApplyLanguage();

                string webViewDataFolder = Environment.GetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER");
                // A value set from outside wins. Only when it is missing or empty is a per-role
                // folder worked out under LocalApplicationData.
                if (string.IsNullOrEmpty(webViewDataFolder))
                {
                    string appDataFolder = Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData);
                    // Only a process allowed to write settings may move the legacy default profile.
                    if (UserSettingsWriteGate.AllowsWrite)
                    {
                        UserSettingsWriteGate.MigrateLegacyWebView2Profile(appDataFolder);
                    }
                    webViewDataFolder = UserSettingsWriteGate.WebView2DataFolder(
                        appDataFolder, UserSettingsWriteGate.ProcessRole);
                }
                SharedWebViewEnvironment.Configure(webViewDataFolder);

                // Keep this named user-data folder independent of MSIX package-family state.
                Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", null);

                MemberFieldHarmony.Install();
                ForceOldThickScrollBars();

                // Applied before any form exists, so every form, dialog and the taskbar can take it from here.
                LorleVelAppIcon.Install();
                // This copy may be a watchdog for an established presentation. It must leave before any
                // either-role work. PcDisplayHost also checks its mutex directly for an ordinary second
                // launch.
                string[] commandLine = Environment.GetCommandLineArgs();
                if (PcDisplayHost.RunWatchdogIfRequested(commandLine))
                {
                    StartupSplash.Close();
                    return;
                }

                if (KioskSinglePcGuard.RunIfRequested(commandLine))
                {
                    StartupSplash.Close();
                    return;
                }

                // Recorded before the already-running check, so that check can act on these
                // arguments.
                PcDisplayHost.RememberArguments(commandLine);
                if (PcDisplayHost.ExitBecauseAlreadyRunning())
                {
                    StartupSplash.Close();
                    return;
                }

                // A single-PC setup saved in kiosk mode opens the kiosk instead of the sign-in.
                bool singlePcOpensKiosk =
                    !PcDisplayHost.IsPublicRole && KioskSinglePcGuard.SavedKioskMode();

                // A second copy that cannot claim the kiosk session ends quietly.
                if (singlePcOpensKiosk && !KioskSinglePcGuard.ClaimSession())
                {
                    StartupSplash.Close();
                    return;
                }

                // Both dialogs below name this church, which is not known until the manager has loaded.
                ChurchTenantService.Instance.EnsureStore();
                DeveloperGrantSources.Load();

                CaptureChurchSwitch.RestoreIfInterrupted();
                // Runs after RestoreIfInterrupted, so the workspace belongs to the church that is
                // current after any interrupted switch is put back.
                ChurchDatabaseBootstrap.PrepareWorkspace(ChurchTenantService.Instance.Current);

                // Before the windows exist, so people are not asked to renew behind the sign-in screen.
                if (!PrineZoLicenseGate.AllowStartup())
                {
                    StartupSplash.Close();
                    return;
                }

                StartupSplash.Report("Splash_CheckingWebsite");

                // false is passed as the argument; the result is not used, and startup goes on
                // whatever the check finds.
                PrineZoLicense.CheckWebsiteHosting(false);

                if (PcDisplayHost.IsPresentationRole)
                {
                    StartupSplash.Report("Splash_OpeningPresentation");
                    try
                    {
                        // TryQuiet is used here rather than EnsureReady. An unreachable database
                        // does not stop the presentation opening.
                        if (LocalDatabaseStartup.TryQuiet())
                        {
                            // The presenter reads the tables when a programme is chosen, so an older
                            // database is repaired here.
                            ChurchDatabaseBootstrap.ApplyStartupSchema();
                            TestRunDatabase.Seed();
                        }
                        // With a switch, the check runs and the run ends here, rather than opening a
                        // presentation window.
                        if (TestWalkRunner.RunIfRequested(commandLine)) { return; }
                    }
                    catch (Exception schemaError)
                    {
                        // Presentation still opens without the database.
                        SimpleFileLogger.LogError(
                            "Presentation mode opened without the church database.",
                            schemaError);
                    }
                    UiFreezeWatchdog.Start();
                    // true means the role context is told the database is ready, even when
                    // TryQuiet failed or the schema step threw.
                    Application.Run(new PcDisplayRoleContext(true));
                    StartupSplash.Close();
                    return;
                }

                if (PcDisplayHost.IsPublicRole)
                {
                    StartupSplash.Report("Splash_ConnectingDatabase");
                    // No sign-in on a public screen.
                    bool databaseReady = LocalDatabaseStartup.TryQuiet();
                    if (databaseReady)
                    {
                        StartupSplash.Report("Splash_PreparingDatabase");
                        // Prepare the same church schema here, then let the role context decide
                        // whether there is anything to render.
                        ChurchDatabaseBootstrap.ApplyStartupSchema();
                        TestRunDatabase.Seed();
                        if (TestWalkRunner.RunIfRequested(commandLine)) { return; }
                        StartupSplash.Report(PcDisplayHost.IsKioskRole
                            ? "Splash_OpeningKiosk"
                            : "Splash_OpeningCalendar");
                    }
                    // A test walk ends with exit code 2 when the database is not ready, so the run
                    // reports failure without ever opening a public window.
                    if (!databaseReady && TestWalk.HasSwitch(commandLine)) { Environment.Exit(2); }
                    PcDisplayRoleContext primaryContext =
                        new PcDisplayRoleContext(databaseReady);
                    UiFreezeWatchdog.Start();
                    Application.Run(primaryContext);
                    StartupSplash.Close();
                    return;
                }

                StartupSplash.Report("Splash_ConnectingDatabase");
                // On the sign-in path the database is required. A false result ends startup after
                // closing both splashes.
                if (!LocalDatabaseStartup.EnsureReady())
                {
                    SignInSplash.Close();
                    StartupSplash.Close();
                    return;
                }

                StartupSplash.Report("Splash_PreparingDatabase");
                if (SignInSplash.IsOpen)
                {
                    SignInSplash.Report("SignInSplash_CheckingDatabase");
                    // A database that already has tables is brought up to date, not created.
                    SignInSplash.Report(
                        ChurchDatabaseBootstrap.CountTables() == 0
                            ? "SignInSplash_CreatingTables"
                            : "SignInSplash_UpdatingDatabase");
                }
                ChurchDatabaseBootstrap.ApplyStartupSchema();
                TestRunDatabase.Seed();
                if (TestWalkRunner.RunIfRequested(commandLine)) { return; }

                // The kiosk path needs no administrator, since nobody signs in there. A false
                // result ends startup.
                if (!singlePcOpensKiosk && !FirstAdministrator.EnsureBeforeSignIn(null)) { SignInSplash.Close(); StartupSplash.Close(); return; }

                StartupSplash.Report(singlePcOpensKiosk
                    ? "Splash_OpeningKiosk"
                    : "Splash_OpeningSignIn");
                SignInSplash.Report("SignInSplash_OpeningSignIn");
                // The instance is fetched on both paths, though only the sign-in path shows it.
                FormLogin loginForm = FormLogin.Instance;
                if (!singlePcOpensKiosk)
                {
                    PcDisplayHost.WatchActivate(loginForm);

                    UiFreezeWatchdog.Start();
                    DialogResult loginResult;
                    try
                    {
                        // Registered before the dialog is shown, so the splash can close once the
                        // form appears.
                        SignInSplash.DismissWhenShown(loginForm, "SignInSplash_OpeningSignIn");
                        // Named in front, held in the app's rank; see OwnedDialog.ShowDialogInFront.
                        loginResult = OwnedDialog.ShowDialogInFront(null, loginForm);
                    }
                    finally
                    {
                        SignInSplash.Close();
                    }
                    // Any result but OK, including closing the window, ends the app before the
                    // timers start.
                    if (loginResult != DialogResult.OK)
                    {
                        // Stopped here because the watchdog was started for the sign-in dialog.
                        UiFreezeWatchdog.Stop();
                        StartupSplash.Close();
                        return;
                    }
                }
                else
                {
                    // No sign-in window opens; nothing makes this a user account.
                    KioskSinglePcGuard.Sync(true);
                }

                // The sign-in dialog has closed and the main menu not yet opened: no window on screen.
                // Parked so the remaining startup work cannot read as a freeze meanwhile.
                UiFreezeWatchdog.Hold();

                // The splash goes over the sign-in form while the remaining work runs.
                if (!singlePcOpensKiosk) { SignInSplash.Open(loginForm, "SignInSplash_SigningIn"); }

                try
                {
                    // Must start only after the lock is released and a church stays open.
                    TithelyOfficeTimer.Start();

                    // Must start only after the lock is released and a church stays open.
                    MailOutbox.Start();

                    ErrorReportQueue.Start();

                    // The main menu is about to appear. The startup work just done has been held back
                    // until this point, so that it is not counted as a freeze.
                    UiFreezeWatchdog.Release();
                    UiFreezeWatchdog.Start();

                    SignInSplash.Report("SignInSplash_PreparingScreens");
                    PrineZoMain appForm = PrineZoMain.Instance;
                    if (singlePcOpensKiosk)
                    {
                        // In kiosk mode no sign-in dialog dismissed the startup splash, so the
                        // main form does that when it is shown.
                        StartupSplash.DismissWhenShown(appForm, true);
                        SignInSplash.DismissWhenShown(appForm, "SignInSplash_OpeningMainMenu");
                    }
                    else
                    {
                        SignInSplash.DismissWhenShown(appForm);
                    }
                    Application.Run(appForm);
                    // Other dialogs still open when the main form's loop ends are closed here.
                    DialogShutdown.CloseOthers(appForm);
                }
                finally
                {
                    // Closed however the main menu run ends, also when it ends with an error.
                    SignInSplash.Close();
                }

                StartupSplash.Close();
            }
            catch (Exception ex)
            {
                // Startup can fail before Application.Run. Leave a plain log entry for support
                // before the error goes on.
                try { SimpleFileLogger.WriteError("LorleVel stopped during startup.", ex); }
                catch (Exception logEx)
                {
                    // Writes a warning if the error entry itself could not be written. An
                    // exception from this call is not caught here.
                    SimpleFileLogger.WriteWarning(
                        "The startup failure could not be written to the log.",
                        logEx);
                }
                try { UiFreezeWatchdog.Stop(); }
                catch (Exception watchdogEx)
                {
                    SimpleFileLogger.WriteWarning(
                        "The UI freeze watchdog could not be stopped after a startup failure.",
                        watchdogEx);
                }
                try
                {
                    StartupSplash.Close();
                    SignInSplash.Close();
                }
                catch (Exception splashEx)
                {
                    SimpleFileLogger.WriteWarning(
                        "The startup splash could not be closed after a startup failure.",
                        splashEx);
                }
                // The error is rethrown after cleanup. Each cleanup step has its own catch, so one
                // failure cannot stop the others or hide the original error.
                throw;
            }
        }

        /// <summary>
        /// With CatchException in effect, UI-thread exceptions arrive here instead of ending the
        /// app, so this log entry is the only record of them.
        /// </summary>
        private static void OnUiThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SimpleFileLogger.LogCrashImmediate(
                "UI thread exception. Last presenter action: " + SimpleFileLogger.LastPresenterAction,
                e.Exception);
        }

        private static void OnBackgroundException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be something other than an Exception. In that case ex is null
            // and the text form is put in the message.
            Exception ex = e.ExceptionObject as Exception;
            // A thrown object that is not an Exception is written out as text instead.
            string swallowed = ex != null
                ? string.Empty
                : e.ExceptionObject?.ToString() ?? "(none)";
            SimpleFileLogger.LogCrashImmediate(
                "Background exception. Terminating=" + e.IsTerminating
                    + ". Last presenter action: " + SimpleFileLogger.LastPresenterAction
                    + (swallowed.Length == 0 ? string.Empty : ". " + swallowed),
                ex);
        }

        // AbandonedConnect keeps a connection a timed-out query let go of from being written up as an error.
        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marked observed first, so neither branch below lets the runtime escalate it; which
            // log level it gets is chosen afterwards.
            e.SetObserved();
            // A failure made up only of abandoned connects is logged as a warning, without the
            // last presenter action.
            if (AbandonedConnect.IsOnly(e.Exception))
            {
                SimpleFileLogger.WriteWarning("Unobserved task exception", e.Exception);
                return;
            }
            SimpleFileLogger.LogError(
                "Unobserved task exception. Last presenter action: " + SimpleFileLogger.LastPresenterAction,
                e.Exception);
        }
    }
}
