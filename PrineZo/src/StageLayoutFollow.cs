/*
 * Caches the stage layout profile chosen for one service name and coordinates reading it. Until a
 * profile is cached, Ask returns the Classic profile and starts a read through the caller's
 * callback, tagged with the current generation, but only while no read is pending. Read retries
 * loads and gives up as soon as the generation changes or the token is cancelled. TryStore caches
 * the book's choice and clears the pending flag. NoteSave bumps the generation and drops the
 * cache, so results tagged earlier become stale and the next Ask starts afresh. Every profile
 * handed out is a copy, so callers cannot change the cached one.
 */
using System;
using System.Threading;

namespace PrineZo;

public sealed class StageLayoutFollow
{
    public const int OpeningRead = 1;
    public const int RetryCount = 3;
    public const int ReadAttempts = 4;
    public const int RetryDelayMilliseconds = 2000;
    public const int FirstAttempt = 0;

    private const int Idle = 0;
    private const int InFlight = 1;

    private readonly string _serviceName;
    /// <summary>
    /// Counts saves; StillCurrent compares a read's tag against it to detect stale work.
    /// </summary>
    private int _generation;
    private int _pending;
    private StageLayoutProfile? _cached;

    public StageLayoutFollow(string serviceName)
    {
        _serviceName = serviceName ?? string.Empty;
    }

    public bool HasReached => _cached != null;

    public bool Pending => Volatile.Read(ref _pending) == InFlight;

    public StageLayoutProfile? ProfileOrNull => _cached?.Copy();

    public StageLayoutProfile Current()
    {
        return _cached?.Copy() ?? StageLayoutProfile.Classic();
    }

    public bool StillCurrent(int generation)
    {
        return Volatile.Read(ref _generation) == generation;
    }

    /// <summary>
    /// Always returns at once. The start callback runs synchronously on the calling thread, only
    /// when nothing is cached and no read is pending.
    /// </summary>
    public StageLayoutProfile Ask(Action<int> start)
    {
        ArgumentNullException.ThrowIfNull(start);

        if (_cached != null)
        {
            return _cached.Copy();
        }

        if (Volatile.Read(ref _pending) == Idle)
        {
            Volatile.Write(ref _pending, InFlight);
            start(Volatile.Read(ref _generation));
        }

        return StageLayoutProfile.Classic();
    }

    public void NoteSave()
    {
        Interlocked.Increment(ref _generation);
        _cached = null;
        Volatile.Write(ref _pending, Idle);
    }

    /// <summary>
    /// For the current generation, this leaves the pending flag set, so Ask starts no new read
    /// until NoteSave resets it. A stale generation is ignored.
    /// </summary>
    public void NoteGaveUp(int generation)
    {
        if (!StillCurrent(generation))
        {
            return;
        }

        Volatile.Write(ref _pending, InFlight);
    }

    /// <summary>
    /// Returns true only when the book's choice differs in look from the cached profile; an equal
    /// choice keeps the existing cache. Any reached book clears the pending flag. A null or
    /// unreached book changes nothing and reports the current profile.
    /// </summary>
    public bool TryStore(StageLayoutBook book, out StageLayoutProfile chosen)
    {
        if (book == null || !book.Reached)
        {
            chosen = Current();
            return false;
        }

        StageLayoutProfile picked = book.Choose(_serviceName);
        if (_cached != null && StageLayoutProfile.SameLook(_cached, picked))
        {
            chosen = _cached.Copy();
            Volatile.Write(ref _pending, Idle);
            return false;
        }

        _cached = picked.Copy();
        Volatile.Write(ref _pending, Idle);
        chosen = _cached.Copy();
        return true;
    }

    /// <summary>
    /// Makes at most four loads with a 2-second wait, through the callback, before each retry. The
    /// generation and token are checked before each wait, before each load and after each load, so
    /// a result that arrives after a save or after the window closes is dropped. Returns null when
    /// no load reaches a book.
    /// </summary>
    public StageLayoutBook? Read(int generation, Func<StageLayoutBook> load, Action<int> wait, CancellationToken closed = default)
    {
        ArgumentNullException.ThrowIfNull(load);
        ArgumentNullException.ThrowIfNull(wait);

        for (int attempt = FirstAttempt; attempt < ReadAttempts; attempt++)
        {
            if (attempt != FirstAttempt)
            {
                if (!StillCurrent(generation) || WindowClosed(closed))
                {
                    return null;
                }

                wait(RetryDelayMilliseconds);
            }

            if (!StillCurrent(generation) || WindowClosed(closed))
            {
                return null;
            }

            StageLayoutBook book = load();

            if (!StillCurrent(generation) || WindowClosed(closed))
            {
                return null;
            }

            if (book != null && book.Reached)
            {
                return book;
            }
        }

        return null;
    }

    /// <summary>
    /// An ObjectDisposedException while reading the token counts as closed.
    /// </summary>
    private static bool WindowClosed(CancellationToken closed)
    {
        try
        {
            return closed.IsCancellationRequested;
        }
        catch (ObjectDisposedException)
        {
            return true;
        }
    }
}
