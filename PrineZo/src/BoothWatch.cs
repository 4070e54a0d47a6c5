using System;

namespace PrineZo;

/// <summary>
/// One service Sunday's running memory of a booth that must be on.
/// Changes only through <see cref="BoothWatchRules.Advance"/>.
/// </summary>
public sealed class BoothWatchSnapshot
{
    /// <summary>The service this memory belongs to.</summary>
    public string WindowKey { get; init; } = string.Empty;

    /// <summary>ProPresenter has already answered once this Sunday.</summary>
    public bool SeenUp { get; init; }

    /// <summary>Consecutive failed readings since it was last healthy.</summary>
    public int Failures { get; init; }

    /// <summary>The staff alert for the current outage has already gone out.</summary>
    public bool Alerting { get; init; }
}

/// <summary>
/// What one probe changed and what the caller should do about it.
/// </summary>
public readonly record struct BoothWatchResult(
    BoothWatchSnapshot Next,
    bool RaiseAlert,
    bool ClearAlert);

/// <summary>
/// When a booth outage deserves an alert.
///
/// Two rules carry it. First, armed only after the booth has answered
/// once this Sunday, so rehearsal, sleep mode and closing hours stay quiet.
/// Second, two failures in a row before anyone is alerted, so a brief
/// dropped connection stays quiet. A reading on a different window starts
/// over, so one service day never carries an outage into the next.
/// </summary>
public static class BoothWatchRules
{
    /// <summary>Readings that must fail in a row before the first alert.</summary>
    public const int FailuresBeforeAlert = 2;

    /// <summary>
    /// A blank window key changes nothing and never alerts. A new window key resets all memory
    /// before the reading is applied.
    /// </summary>
    public static BoothWatchResult Advance(
        BoothWatchSnapshot? current, string windowKey, bool answered)
    {
        var snapshot = current ?? new BoothWatchSnapshot();
        if (string.IsNullOrWhiteSpace(windowKey))
        {
            return new BoothWatchResult(snapshot, false, false);
        }

        if (!string.Equals(snapshot.WindowKey, windowKey, StringComparison.Ordinal))
        {
            snapshot = new BoothWatchSnapshot { WindowKey = windowKey };
        }

        if (answered)
        {
            // A recovery clears only if an alert was raised, so the caller never sends a clear for
            // an alert nobody saw.
            bool clear = snapshot.Alerting;
            return new BoothWatchResult(
                new BoothWatchSnapshot
                {
                    WindowKey = windowKey,
                    SeenUp = true,
                    Failures = 0,
                    Alerting = false,
                },
                RaiseAlert: false,
                ClearAlert: clear);
        }

        int failures = snapshot.Failures + 1;
        // Raised once per outage: with FailuresBeforeAlert at 2, the second straight failure after
        // the booth was seen up trips it, and later failures keep Alerting without raising again.
        // Failures before SeenUp still count but cannot alert.
        bool tripped = snapshot.SeenUp
            && !snapshot.Alerting
            && failures >= FailuresBeforeAlert;
        return new BoothWatchResult(
            new BoothWatchSnapshot
            {
                WindowKey = windowKey,
                SeenUp = snapshot.SeenUp,
                Failures = failures,
                Alerting = snapshot.Alerting || tripped,
            },
            RaiseAlert: tripped,
            ClearAlert: false);
    }
}
