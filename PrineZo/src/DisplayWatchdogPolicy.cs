using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Counts crashes per role and says when the restart should slow down.
/// </summary>
public sealed class DisplayWatchdogPolicy
{
    public static readonly TimeSpan NormalDelay = TimeSpan.FromSeconds(4);
    public static readonly TimeSpan BackoffDelay = TimeSpan.FromMinutes(1);
    public static readonly TimeSpan CrashWindow = TimeSpan.FromMinutes(2);
    public const int CrashLimit = 5;

    /// <summary>
    /// Crash times per role, kept only inside CrashWindow.
    /// </summary>
    private readonly Dictionary<PcDisplayRole, List<DateTimeOffset>> _exits = new();

    /// <summary>
    /// A child that exits while it is still connecting does not count as a crash.
    /// </summary>
    public static bool CountsAsCrash(bool processExited, bool wasConnecting) => processExited && !wasConnecting;

    public void NoteExit(PcDisplayRole role, DateTimeOffset when, bool countsAsCrash)
    {
        // Staff exits are never counted, so Staff never gets the slower restart.
        if (!countsAsCrash || role == PcDisplayRole.Staff) return;
        if (!_exits.TryGetValue(role, out var list))
        {
            list = new List<DateTimeOffset>();
            _exits[role] = list;
        }
        list.Add(when);
        Prune(list, when);
    }

    public TimeSpan RestartDelay(PcDisplayRole role, DateTimeOffset now) =>
        CrashCount(role, now) < CrashLimit ? NormalDelay : BackoffDelay;

    /// <summary>True while the crash count inside the window is at or above the limit.</summary>
    public bool ShouldNotify(PcDisplayRole role, DateTimeOffset now) => CrashCount(role, now) >= CrashLimit;

    private int CrashCount(PcDisplayRole role, DateTimeOffset now)
    {
        if (!_exits.TryGetValue(role, out var list)) return 0;
        Prune(list, now);
        return list.Count;
    }

    private static void Prune(List<DateTimeOffset> list, DateTimeOffset now)
    {
        // An entry exactly CrashWindow old is still kept; only older ones are dropped.
        list.RemoveAll(when => now - when > CrashWindow);
    }
}
