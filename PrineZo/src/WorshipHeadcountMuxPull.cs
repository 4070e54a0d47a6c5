using System.Globalization;
using System.Threading;
using MuxHelper;

namespace PrineZo;

/// <summary>
/// Pulls the online (MUX.com) viewers of a Sunday's services into worship_headcount: by itself once
/// each Monday from 08:00 (the first PC to claim the day does it), when the headcount screen asks
/// to fill the last 90 days, and on demand for the announcements slide and the settings test.
/// </summary>
public static class WorshipHeadcountMuxPull
{
    static System.Windows.Forms.Timer? _timer;
    /// <summary>1 while a pull is running; ticks during a long pull are dropped.</summary>
    static int _running;

    public static void Start(System.Windows.Forms.Form main)
    {
        // A second Start while the timer runs is ignored.
        if (main is null || _timer is not null) return;
        System.Windows.Forms.Timer timer = new() { Interval = 5 * 60000 };
        timer.Tick += (_, _) => Tick();
        timer.Start();
        _timer = timer;
    }

    static void Tick()
    {
        if (Interlocked.CompareExchange(ref _running, 1, 0) != 0) return;
        StartupSteps.RunOffUi("Worship headcount MUX.com pull", RunAsync);
    }

    static async Task RunAsync()
    {
        try
        {
            DateTime now = DateTime.Now;
            // The database is asked only once the day and hour are right.
            if (!WorshipServiceHeadcountRules.MondayPullDue(now, null)) return;
            if (!WorshipServiceHeadcountRules.MondayPullDue(now, WorshipHeadcountDatabase.Instance.LastMondayPull())) return;
            // Only the PC whose claim lands pulls; the others find the day taken.
            if (!WorshipHeadcountDatabase.Instance.TryClaimMondayPull(now.Date)) return;
            MuxSundayViewers result = await PullDateAsync(WorshipServiceHeadcountRules.PreviousSunday(now), true).ConfigureAwait(false);
            SimpleFileLogger.LogInfo("Monday MUX.com pull: " + (result.SundayTotal.HasValue
                ? result.SundayTotal.Value.ToString(CultureInfo.InvariantCulture)
                : result.Reason));
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogError("The Monday MUX.com pull failed.", ex);
        }
        finally
        {
            Interlocked.Exchange(ref _running, 0);
        }
    }

    /// <summary>
    /// The viewers of every service on a date. With <paramref name="save"/> each service's figure
    /// (or, when none was found, the reason) is stored as the online count; a typed count stays.
    /// </summary>
    public static async Task<MuxSundayViewers> PullDateAsync(DateTime serviceDate, bool save)
    {
        MuxSundayViewers result = await MuxAssetEmbed.TryViewersForDateAsync(serviceDate.Date).ConfigureAwait(false);
        if (!save) return result;
        DateTime pulledAt = DateTime.Now;
        if (result.Services.Count == 0)
        {
            WorshipHeadcountDatabase.Instance.SaveOnline(serviceDate.Date, "sunday-morning", string.Empty,
                null, string.Empty, pulledAt, result.Reason, false);
            return result;
        }
        foreach (ServiceViewerGroup group in result.Services)
        {
            WorshipHeadcountDatabase.Instance.SaveOnline(serviceDate.Date, group.ServiceKey, string.Empty,
                group.Viewers, group.AssetIds ?? string.Empty, pulledAt, group.Reason ?? string.Empty, false);
        }
        return result;
    }

    /// <summary>Pulls and saves every Sunday of the last 90 days; returns how many Sundays got a figure.</summary>
    public static async Task<int> BackfillAsync(DateTime today)
    {
        int counted = 0;
        foreach (DateTime sunday in WorshipServiceHeadcountRules.BackfillSundays(today, WorshipServiceHeadcountRules.RetentionDays))
        {
            MuxSundayViewers result = await PullDateAsync(sunday, true).ConfigureAwait(false);
            // Not set up is the same answer for every Sunday; it is said once.
            if (result.Reason == WorshipServiceHeadcountRules.ReasonNotConfigured)
            {
                throw new InvalidOperationException(WorshipServiceHeadcountRules.ReasonText(result.Reason, result.Detail));
            }
            if (result.SundayTotal.HasValue) counted++;
        }
        return counted;
    }

    /// <summary>What the settings test shows: the Sunday's total, or why there is none.</summary>
    public static string TestMessage(DateTime sunday, MuxSundayViewers result)
    {
        if (result != null && result.SundayTotal.HasValue)
        {
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Headcount_MuxTestResult"),
                sunday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                result.SundayTotal.Value.ToString(CultureInfo.CurrentCulture));
        }
        string reason = result == null ? WorshipServiceHeadcountRules.ReasonCallFailed : result.Reason;
        string text = WorshipServiceHeadcountRules.ReasonText(reason, result?.Detail ?? string.Empty);
        return text.Length > 0 ? text : WorshipServiceHeadcountRules.ReasonText(WorshipServiceHeadcountRules.ReasonCallFailed, result?.Detail ?? string.Empty);
    }
}
