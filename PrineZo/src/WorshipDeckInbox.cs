using System;
using System.Threading;

namespace PrineZo;

/// <summary>
/// Guards the inbox check so only one runs at a time.
/// </summary>
public static class WorshipDeckInbox
{
    private static int _busy;

    public static DateTime? LastCheckedUtc { get; private set; }

    /// <summary>True when this call may run (forced or never checked, and no other check running).</summary>
    public static bool TryStart(bool force)
    {
        if (!force && LastCheckedUtc.HasValue)
        {
            return false;
        }

        // A forced call still waits for a running check, because the busy flag is taken
        // atomically.
        return Interlocked.CompareExchange(ref _busy, 1, 0) == 0;
    }

    /// <summary>
    /// The time is set before the flag is cleared, so a caller that gets through TryStart next sees
    /// this time.
    /// </summary>
    public static void Finish(DateTime utc)
    {
        LastCheckedUtc = utc;
        Interlocked.Exchange(ref _busy, 0);
    }

    public static void Reset()
    {
        LastCheckedUtc = null;
        Interlocked.Exchange(ref _busy, 0);
    }
}
