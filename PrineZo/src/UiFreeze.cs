using System;

namespace PrineZo;

/// <summary>
/// Turns a UI heartbeat into freeze notices when the window stops responding.
///
/// The watchdog pings the window from a thread of its own; the clock decides when an
/// unanswered ping counts as a freeze (fifteen seconds by default), when to say the
/// window is still frozen, and when it answered again. A sleep, a resume, or a debugger
/// breaking in is indistinguishable from a frozen window from a ping's side,
/// so those pause the clock until the window is answering again.
///
/// No Windows types, no system clock, no logger: the watchdog reads the time and supplies the
/// stack traces, so the state machine runs under plain dotnet test.
/// </summary>
public sealed class UiFreezeClock
{
    public static readonly TimeSpan DefaultPingEvery = TimeSpan.FromSeconds(3);
    public static readonly TimeSpan DefaultFreezeAfter = TimeSpan.FromSeconds(15);
    public static readonly TimeSpan DefaultStillFrozenAfter = TimeSpan.FromSeconds(30);
    public static readonly TimeSpan DefaultResumeGrace = TimeSpan.FromSeconds(20);

    private readonly object _gate = new();
    private readonly TimeSpan _pingEvery;
    private readonly TimeSpan _freezeAfter;
    private readonly TimeSpan _stillFrozenAfter;
    private readonly TimeSpan _resumeGrace;
    // Computers sleep with the program open. While asleep the ping thread
    // parks, and any ping posted just before the power event could be answered only
    // after the clock already paused, so the gap is held back rather than reported.
    private bool _debugger;
    private bool _asleep;
    private DateTime _graceUntil;
    private bool _waiting;
    private long _pingId;
    private long _earlyAckId;
    private DateTime _pingUtc;
    private DateTime _lastPingUtc;
    private bool _frozen;
    private DateTime _unresponsiveSince;
    private bool _announcedStill;
    private TimeSpan? _pendingRecovery;

    public UiFreezeClock()
        : this(DefaultPingEvery, DefaultFreezeAfter, DefaultStillFrozenAfter, DefaultResumeGrace) { }

    public UiFreezeClock(
        TimeSpan pingEvery,
        TimeSpan freezeAfter,
        TimeSpan stillFrozenAfter,
        TimeSpan resumeGrace)
    {
        // Negative spans are clamped to zero. A zero freezeAfter therefore reports Frozen on the
        // first tick after any ping.
        _pingEvery = pingEvery < TimeSpan.Zero ? TimeSpan.Zero : pingEvery;
        _freezeAfter = freezeAfter < TimeSpan.Zero ? TimeSpan.Zero : freezeAfter;
        _stillFrozenAfter = stillFrozenAfter < TimeSpan.Zero ? TimeSpan.Zero : stillFrozenAfter;
        _resumeGrace = resumeGrace < TimeSpan.Zero ? TimeSpan.Zero : resumeGrace;
    }

    /// <summary>True while a freeze has been announced and not yet recovered.</summary>
    public bool IsFrozen
    {
        get { lock (_gate) return _frozen; }
    }

    /// <summary>A debugger was attached or detached: stepping looks like a freeze, so the clock pauses meanwhile.</summary>
    public void SetDebuggerAttached(bool attached)
    {
        lock (_gate)
        {
            if (attached)
            {
                _debugger = true;
                Disarm();
                return;
            }

            // A detach with no attach before it changes nothing, so a repeated false does not drop
            // a ping in flight.
            if (!_debugger)
            {
                return;
            }

            // Detaching disarms again, so the long gap spent stepping is never charged to a ping
            // sent before it.
            _debugger = false;
            Disarm();
        }
    }

    /// <summary>The computer is going to sleep.</summary>
    public void NoteSleep()
    {
        lock (_gate)
        {
            _asleep = true;
            Disarm();
        }
    }

    /// <summary>Either the resume event or the scheduled sweep noticed the sleep; a grace period follows.</summary>
    public void NoteResume(DateTime utc)
    {
        lock (_gate)
        {
            _asleep = false;
            Disarm();
            // Grace counts from the resume time. With the default 20 s, a resume at t keeps pings
            // and evaluation paused until t + 20 s, or longer while a Hold is in force.
            var until = utc + _resumeGrace;
            if (until > _graceUntil)
            {
                _graceUntil = until;
            }
        }
    }

    /// <summary>
    /// The window thread cannot say whether the computer slept, so ask the clocks: the
    /// wall clock runs straight through a sleep while the stopwatch does not, and any
    /// gap between them beyond scheduling noise means a sleep. Two seconds of slack keep a busy
    /// loop or a slow tick from passing for a sleep.
    /// </summary>
    public void NoteAwakeGap(DateTime utc, TimeSpan wallElapsed, TimeSpan awakeElapsed)
    {
        // A zero or negative wall span, for example a clock stepped back, says nothing about a
        // sleep.
        if (wallElapsed <= TimeSpan.Zero)
        {
            return;
        }

        // Example: 60 s of wall time against 5 s awake gives a 55 s gap, which counts as a sleep.
        // A 1.5 s gap is treated as noise.
        var gap = wallElapsed - awakeElapsed;
        if (gap > TimeSpan.FromSeconds(2))
        {
            NoteResume(utc);
        }
    }

    /// <summary>
    /// A foreground moment that may keep the window busy on purpose and must not raise
    /// false freeze dialogs. The clock is disarmed and stays
    /// paused until Release, so a ping from before the moment is not counted against it.
    /// </summary>
    public void Hold()
    {
        lock (_gate)
        {
            Disarm();
            // MaxValue keeps Paused true at any time until Release sets it back.
            _graceUntil = DateTime.MaxValue;
        }
    }

    /// <summary>The moment passed, or the closed window is about to be disposed.</summary>
    public void Release()
    {
        lock (_gate)
        {
            Disarm();
            _graceUntil = DateTime.MinValue;
            // Release also clears the sleep flag, so a resume that never arrived cannot keep the
            // clock paused.
            _asleep = false;
        }
    }

    public bool ShouldPing(DateTime utc)
    {
        lock (_gate)
        {
            if (Paused(utc) || _waiting)
            {
                return false;
            }

            // A default value means disarmed or never pinged, so the next tick pings at once
            // instead of waiting a full interval.
            return _lastPingUtc == default || utc - _lastPingUtc >= _pingEvery;
        }
    }

    /// <summary>Call right after posting to the window, with the id the probe carries.</summary>
    public void NotePingSent(DateTime utc, long id)
    {
        lock (_gate)
        {
            // The window may have answered this ping before it was noted here.
            _waiting = id != _earlyAckId;
            _pingId = id;
            _pingUtc = utc;
            _lastPingUtc = utc;
        }
    }

    /// <summary>The post failed outright, so no answer will ever come: stay quiet and retry next tick.</summary>
    public void NotePingFailed(long id)
    {
        lock (_gate)
        {
            // Only the outstanding ping is cleared. A failure for an older id leaves the current
            // wait running.
            if (_waiting && id == _pingId)
            {
                _waiting = false;
            }
        }
    }

    public void NoteAck(DateTime utc, long id)
    {
        lock (_gate)
        {
            if (!_waiting || id != _pingId)
            {
                // A late answer to an earlier ping, one disarmed by a resume, or one that came
                // before NotePingSent.
                _earlyAckId = id;
                return;
            }

            _waiting = false;

            if (!_frozen)
            {
                return;
            }

            // Recovery time counts from when the unanswered ping was sent, not from when Frozen
            // was announced.
            var away = utc - _unresponsiveSince;
            _pendingRecovery = away < TimeSpan.Zero ? TimeSpan.Zero : away;
            _frozen = false;
            _announcedStill = false;
        }
    }

    /// <summary>Called on each watchdog tick; returns the next notice to raise.</summary>
    public UiFreezeTick Evaluate(DateTime utc)
    {
        lock (_gate)
        {
            // A recovery recorded by NoteAck goes out on the next tick, ahead of the pause check.
            // A disarm in between drops it.
            if (_pendingRecovery is { } recovered)
            {
                _pendingRecovery = null;
                return new UiFreezeTick(UiFreezeNotice.Recovered, recovered);
            }

            if (Paused(utc) || !_waiting)
            {
                return new UiFreezeTick(UiFreezeNotice.None, TimeSpan.Zero);
            }

            var waited = utc - _pingUtc;
            if (waited < _freezeAfter)
            {
                // The clamp covers a wall clock set back to before the ping time.
                return new UiFreezeTick(UiFreezeNotice.None, waited < TimeSpan.Zero ? TimeSpan.Zero : waited);
            }

            if (!_frozen)
            {
                _frozen = true;
                // The freeze dates from the ping, so with the defaults the Frozen notice carries
                // about 15 s, not zero.
                _unresponsiveSince = _pingUtc;
                return new UiFreezeTick(UiFreezeNotice.Frozen, waited);
            }

            var unresponsive = utc - _unresponsiveSince;
            // StillFrozen is sent once per freeze. With the defaults that is 45 s after the ping
            // (15 + 30).
            if (!_announcedStill && unresponsive >= _freezeAfter + _stillFrozenAfter)
            {
                _announcedStill = true;
                return new UiFreezeTick(UiFreezeNotice.StillFrozen, unresponsive);
            }

            return new UiFreezeTick(UiFreezeNotice.None, unresponsive < TimeSpan.Zero ? TimeSpan.Zero : unresponsive);
        }
    }

    /// <summary>
    /// Any one of the three conditions stops both pinging and evaluation.
    /// </summary>
    private bool Paused(DateTime utc) => _debugger || _asleep || utc < _graceUntil;

    private void Disarm()
    {
        // With no wait outstanding, any answer that arrives after a disarm is ignored by NoteAck.
        _waiting = false;
        _frozen = false;
        _announcedStill = false;
        _pendingRecovery = null;
        _pingId = 0;
        // Clearing the last ping time makes ShouldPing fire on the first tick after the pause.
        _lastPingUtc = default;
    }
}
