namespace PrineZo;

using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Drives the nightly sync on a timer. It does not run
/// the sync interactively or write prompts.
/// </summary>
public static class TithelyOfficeTimer
{
    private static System.Windows.Forms.Timer? _timer;
    private static int _running;

    /// <summary>
    /// Starts a once-a-minute check whether the nightly sync is due.
    /// </summary>
    public static void Start()
    {
        if (_timer is not null) return;
        _timer = new System.Windows.Forms.Timer { Interval = 60000 };
        _timer.Tick += (_, _) => _ = TickAsync();
        _timer.Start();
    }

    private static async Task TickAsync()
    {
        // Exchange sets the flag and returns its prior value, so a tick arriving while the
        // previous sync is still awaiting returns at once instead of overlapping.
        if (Interlocked.Exchange(ref _running, 1) == 1) return;
        try
        {
            // ConfigureAwait(true) resumes on the UI thread that raised the Windows Forms tick.
            await TithelySyncService.RunNightlyIfDueAsync().ConfigureAwait(true);
            // The accountant's giving summary goes out on its export day from the same tick.
            await GivingAccountantExport.SendIfDueAsync(DateTime.Today).ConfigureAwait(true);
        }
        finally
        {
            Interlocked.Exchange(ref _running, 0);
        }
    }
}
