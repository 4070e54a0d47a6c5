namespace PrineZo;

/// <summary>
/// Key-repeat changes the selected-row index many times a second. Updates
/// inside the gap coalesce into one redraw, which runs once the gap has passed.
/// </summary>
public sealed class SlideRefreshCoalesce
{
    public const int GapMilliseconds = 48;

    private readonly int _gap;
    private long _openedAt = -1;

    public SlideRefreshCoalesce() : this(GapMilliseconds)
    {
    }

    public SlideRefreshCoalesce(int gapMilliseconds)
    {
        // The gap is at least 1 ms.
        _gap = gapMilliseconds < 1 ? 1 : gapMilliseconds;
    }

    public int Gap => _gap;

    /// <summary>
    /// True to redraw now and open the gap; updates inside the gap wait.
    /// </summary>
    public bool Push(long now)
    {
        // Time is whatever monotonic unit the caller passes; it is compared against the gap as
        // milliseconds.
        if (_openedAt < 0 || now - _openedAt >= _gap)
        {
            _openedAt = now;
            return true;
        }

        return false;
    }

    /// <summary>True once a deferred redraw is due and should run now.</summary>
    public bool Flush(long now, bool waiting)
    {
        // Closing the gap here lets the next Push draw at once.
        if (!waiting || _openedAt < 0 || now - _openedAt < _gap) return false;

        _openedAt = -1;
        return true;
    }
}
