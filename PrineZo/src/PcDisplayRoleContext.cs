using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Opens the window for this process's display role — kiosk, wall calendar or
/// presentation — and shows a connecting window until the database answers.
/// </summary>
public sealed class PcDisplayRoleContext : ApplicationContext
{
    private readonly System.Windows.Forms.Timer _timer;
    private bool _schemaApplied;
    private bool _calendarOpened;
    private FormPcDisplayConnecting? _connecting;

    public PcDisplayRoleContext(bool databaseReady)
    {
        // True when the schema was already applied before this process started.
        _schemaApplied = databaseReady;
        // Every four seconds the role is checked again, so a database that comes up late still
        // gets its window without a restart.
        _timer = new System.Windows.Forms.Timer { Interval = 4000 };
        _timer.Tick += (_, _) => Refresh();
        _timer.Start();
        // The first check runs at once so the correct window appears without waiting a full
        // interval.
        Refresh();
    }

    private void Refresh()
    {
        // The presentation role never waits for the database and never shows the connecting
        // window.
        if (PcDisplayHost.IsPresentationRole) { ShowPresentationMain(); return; }

        // Until the database answers, show the connecting window instead of failing.
        bool ready = _schemaApplied || LocalDatabaseStartup.TryQuiet();
        if (!ready)
        {
            PcDisplayHost.MarkConnecting(PcDisplayHost.IsKioskRole ? PcDisplayRole.Kiosk : PcDisplayRole.Calendar);
            ShowConnecting();
            return;
        }
        // The schema is applied once per process; a failure leaves the flag false so the next tick
        // tries again.
        if (!_schemaApplied)
        {
            try { ChurchDatabaseBootstrap.ApplyStartupSchema(); _schemaApplied = true; }
            catch (Exception ex)
            {
                SimpleFileLogger.LogError("The display copy could not open the database.", ex);
                ShowConnecting();
                return;
            }
        }
        HideConnecting();
        if (PcDisplayHost.IsCalendarRole)
        {
            PcDisplayHost.PlaceCalendar();
            // The calendar is opened once, unless placing it already did, and the splash then goes
            // down; the context keeps no main form here, so closing the calendar does not end the
            // process through it.
            if (!_calendarOpened)
            {
                _calendarOpened = true;
                if (!WallCalendarHost.IsOpen) WallCalendarHost.Open();
                StartupSplash.Close();
            }
            return;
        }
        PrineZoMain kiosk = PrineZoMain.Instance;
        if (MainForm == null)
        {
            // The handler is attached only while MainForm is null, so it is added once even though
            // Refresh runs on every tick.
            kiosk.FormClosed += (_, _) => ExitThread();
            MainForm = kiosk;
            StartupSplash.DismissWhenShown(kiosk, activate: false);
            OwnedDialog.ShowNoActivate(null, kiosk);
        }
        PcDisplayHost.PlaceKiosk(kiosk);
    }

    private void ShowPresentationMain()
    {
        HideConnecting();
        PrineZoMain main = PrineZoMain.Instance;
        if (MainForm == null)
        {
            // Closing the presentation window ends this process.
            main.FormClosed += (_, _) => ExitThread();
            MainForm = main;
            StartupSplash.DismissWhenShown(main, activate: true);
            OwnedDialog.ShowOwnedInFront(null, main);
        }
    }

    private void ShowConnecting()
    {
        // A live connecting window is reused so repeated ticks do not stack copies.
        if (_connecting is { IsDisposed: false }) return;
        _connecting = new FormPcDisplayConnecting();
        FormPcDisplayConnecting connecting = _connecting;
        // Closing the connecting window while it is the main form ends this process.
        connecting.FormClosed += (_, _) => { if (MainForm == connecting) ExitThread(); };
        if (MainForm == null) MainForm = _connecting;
        StartupSplash.DismissWhenShown(_connecting, activate: false);
        OwnedDialog.ShowNoActivate(null, _connecting);
    }

    private void HideConnecting()
    {
        if (_connecting is not { IsDisposed: false }) return;
        FormPcDisplayConnecting toClose = _connecting;
        _connecting = null;
        // MainForm is cleared before Close so the FormClosed handler sees it is no longer the main
        // form and does not exit the thread.
        if (MainForm == toClose) MainForm = null;
        toClose.Close();
    }
}
