/*
 * Tracks which line of an ordered list is live and drives an IPresenterSurface to match, raising
 * SlideChanged with a current cue and a next cue after each change. An index of -1 means nothing
 * is live, and most commands do nothing in that state. Forward and back moves ask the surface to
 * step a slide first, and move to the neighbouring line only when the surface cannot step. A slide
 * asked for before the surface's slides are ready is kept in _pendingSlide and applied once
 * OnSlidesChanged or ReloadShowing finds them ready. Black and cleared are two covers, and every
 * method that turns one on turns the other off, so they are never both set.
 */
using System.Collections.Generic;
using System.Globalization;

namespace PrineZo;

public sealed class PresenterProgram
{
    private readonly IReadOnlyList<PresenterLine> _lines;
    private readonly IPresenterSurface _surface;
    private bool _black;
    private bool _cleared;
    private bool _deferContent;
    /// <summary>
    /// -1 means no line is live. Hold sets it back to -1, and StartAt leaves it there when the list
    /// is empty.
    /// </summary>
    private int _index = -1;
    /// <summary>
    /// The slide to land on once the surface reports its slides are ready, or -1 when there is
    /// none.
    /// </summary>
    private int _pendingSlide = -1;

    public PresenterProgram(IReadOnlyList<PresenterLine> lines, IPresenterSurface surface)
    {
        // A null list is treated as empty, so every Count check below still holds; the surface is
        // not checked.
        _lines = lines ?? System.Array.Empty<PresenterLine>();
        _surface = surface;
    }

    public event System.EventHandler<PresenterSlideEventArgs>? SlideChanged;

    /// <summary>The cause of the last move, such as operator, go-live, hold or handoff.</summary>
    public string LastEntry { get; private set; } = "hold";

    public int ItemIndex => _index;

    public bool IsBlack => _black;

    public bool IsCleared => _cleared;

    public void Hold()
    {
        // Dropping the index makes Next, Previous, ToggleBlack, Clear and DeferContent do nothing
        // until an item is shown again. ReleaseBlack still works, because it does not check the
        // index.
        _index = -1;
        _pendingSlide = -1;
        _black = true;
        _cleared = false;
        LastEntry = "hold";
        _surface.SetBlack(true);
        _surface.SetCleared(false);
        Raise();
    }

    public void Start()
    {
        StartAt(0);
    }

    public void StartAt(int itemIndex)
    {
        // With no lines there is nothing to show, but listeners still get a cue with ItemIndex -1
        // and no next cue.
        if (_lines.Count == 0)
        {
            _index = -1;
            LastEntry = "go-live";
            Raise();
            return;
        }

        if (itemIndex < 0 || itemIndex >= _lines.Count)
        {
            // A start index outside the list falls back to the first line instead of being
            // refused.
            itemIndex = 0;
        }

        Show(itemIndex, 0, "go-live");
    }

    public void Select(int index)
    {
        Show(index, 0, "operator");
    }

    public void Show(int itemIndex, int slide)
    {
        Show(itemIndex, slide, "operator");
    }

    public void ShowBy(int itemIndex, int slide, string entry)
    {
        // A blank entry is recorded as "operator", and any other entry is trimmed.
        Show(itemIndex, slide, string.IsNullOrWhiteSpace(entry) ? "operator" : entry.Trim());
    }

    /// <summary>
    /// The next showing lays the item's content again, even when it stays on the same item.
    /// </summary>
    public void DeferContent()
    {
        // With nothing live the flag is not needed, because the next Show always lays content when
        // its item differs from -1.
        if (_index >= 0)
        {
            _deferContent = true;
        }
    }

    /// <summary>
    /// Rebuilds the showing item in place and lands on the given slide.
    /// </summary>
    public void ReloadShowing(int slide)
    {
        if (_index < 0 || _index >= _lines.Count)
        {
            return;
        }

        LastEntry = "reload";
        _black = false;
        _cleared = false;
        // A negative slide becomes 0. The slide is stored as pending, not shown directly:
        // ApplyPending shows it now if the slides are ready, and OnSlidesChanged shows it later if
        // they are not.
        _pendingSlide = System.Math.Max(0, slide);
        _surface.SetBlack(false);
        _surface.SetCleared(false);
        SimpleFileLogger.LogInfo("Presenter reload item " + _index.ToString(CultureInfo.InvariantCulture)
            + " slide " + _pendingSlide.ToString(CultureInfo.InvariantCulture));
        // Unlike Show, this always lays the item again, even though it is the same item.
        _surface.ShowItem(_lines[_index], false);
        ApplyPending();
        Raise();
    }

    private void Show(int itemIndex, int slide, string entry)
    {
        if (itemIndex < 0 || itemIndex >= _lines.Count)
        {
            return;
        }

        int target = System.Math.Max(0, slide);
        bool created = itemIndex != _index;
        bool content = created || _deferContent;
        _deferContent = false;
        SimpleFileLogger.NotePresenter("Presenter show item " + itemIndex.ToString(CultureInfo.InvariantCulture)
            + " slide " + target.ToString(CultureInfo.InvariantCulture) + " by " + entry);
        _index = itemIndex;
        LastEntry = entry;
        _black = false;
        _cleared = false;
        _surface.SetBlack(false);
        _surface.SetCleared(false);
        if (content)
        {
            _surface.ShowItem(_lines[_index], false);
        }

        if (!_surface.SlidesReady)
        {
            // The content may have just been laid, so the target waits for OnSlidesChanged.
            _pendingSlide = target;
        }
        else
        {
            // Any older pending slide is dropped, so a later OnSlidesChanged cannot jump back to
            // it.
            _pendingSlide = -1;
            if (target != _surface.SlideIndex)
            {
                _surface.ShowSlide(target);
            }
        }

        Raise();
    }

    public void Next()
    {
        if (_index < 0)
        {
            return;
        }

        // Every move lifts a black or cleared cover first. When the slides are not ready, that
        // uncovering is the only change, and it is still announced.
        LeaveCover();
        if (!_surface.SlidesReady)
        {
            Raise();
            return;
        }

        if (_surface.TryStep(1))
        {
            LastEntry = "next-slide";
            Raise();
            return;
        }

        // On the last slide of the last line nothing moves, but the event is still raised. A
        // forward handoff passes false to ShowItem and sets no pending slide.
        if (_index + 1 < _lines.Count)
        {
            int from = _index;
            _index = _index + 1;
            LastEntry = "handoff";
            SimpleFileLogger.LogInfo("Presenter handoff from item " + from.ToString(CultureInfo.InvariantCulture)
                + " to " + _index.ToString(CultureInfo.InvariantCulture));
            _surface.ShowItem(_lines[_index], false);
        }

        Raise();
    }

    public void NextBy(string entry)
    {
        Move(1, string.IsNullOrWhiteSpace(entry) ? "operator" : entry.Trim());
    }

    public void PreviousBy(string entry)
    {
        Move(-1, string.IsNullOrWhiteSpace(entry) ? "operator" : entry.Trim());
    }

    /// <summary>
    /// Works like Next and Previous, but records the caller's entry for both slide steps and
    /// handoffs.
    /// </summary>
    private void Move(int delta, string entry)
    {
        if (_index < 0)
        {
            return;
        }

        LeaveCover();

        if (!_surface.SlidesReady)
        {
            Raise();
            return;
        }

        if (delta > 0 && _surface.TryStep(1))
        {
            LastEntry = entry;
            Raise();
            return;
        }

        if (delta < 0 && _surface.TryStep(-1))
        {
            LastEntry = entry;
            Raise();
            return;
        }

        if (delta > 0 && _index + 1 < _lines.Count)
        {
            int from = _index;
            _index = _index + 1;
            LastEntry = entry;
            SimpleFileLogger.LogInfo("Presenter handoff from item " + from.ToString(CultureInfo.InvariantCulture)
                + " to " + _index.ToString(CultureInfo.InvariantCulture));
            _surface.ShowItem(_lines[_index], false);
        }
        else if (delta < 0 && _index > 0)
        {
            _index = _index - 1;
            LastEntry = entry;
            // The second ShowItem argument is true only on backward handoffs, here and in
            // Previous.
            _surface.ShowItem(_lines[_index], true);
        }

        Raise();
    }

    public void Previous()
    {
        if (_index < 0)
        {
            return;
        }

        LeaveCover();
        if (!_surface.SlidesReady)
        {
            Raise();
            return;
        }

        if (_surface.TryStep(-1))
        {
            LastEntry = "previous";
            Raise();
            return;
        }

        if (_index > 0)
        {
            _index = _index - 1;
            LastEntry = "previous";
            _surface.ShowItem(_lines[_index], true);
        }

        Raise();
    }

    public void ToggleBlack()
    {
        if (_index < 0)
        {
            return;
        }

        // Turning black on also drops the clear. Turning it off leaves cleared as it was, which is
        // already false.
        _black = !_black;
        if (_black)
        {
            _cleared = false;
            _surface.SetCleared(false);
        }

        _surface.SetBlack(_black);
        Raise();
    }

    public void HoldBlack()
    {
        if (_index < 0)
        {
            return;
        }

        _black = true;
        _cleared = false;
        _surface.SetCleared(false);
        _surface.SetBlack(true);
        Raise();
    }

    public void ReleaseBlack()
    {
        // No index check, so this also lifts the black that Hold sets. It returns early without
        // raising the event when the screen is not black.
        if (!_black)
        {
            return;
        }

        _black = false;
        _surface.SetBlack(false);
        Raise();
    }

    public void Clear()
    {
        if (_index < 0)
        {
            return;
        }

        _cleared = true;
        _black = false;
        _surface.SetBlack(false);
        _surface.SetCleared(true);
        Raise();
    }

    public void Announce()
    {
        // Raises SlideChanged with the unchanged state.
        Raise();
    }

    /// <summary>
    /// Meant to be called when the surface's slides change. It lands any pending slide, then
    /// reports.
    /// </summary>
    public void OnSlidesChanged()
    {
        if (_index < 0)
        {
            return;
        }

        ApplyPending();
        Raise();
    }

    private void ApplyPending()
    {
        // The pending slide is used once: it is reset before showing, and ShowSlide is skipped
        // when the surface is already there.
        if (_pendingSlide >= 0 && _surface.SlidesReady)
        {
            int slide = _pendingSlide;
            _pendingSlide = -1;
            if (slide != _surface.SlideIndex)
            {
                _surface.ShowSlide(slide);
            }
        }
    }

    private void LeaveCover()
    {
        if (!_black && !_cleared)
        {
            return;
        }

        _black = false;
        _cleared = false;
        _surface.SetBlack(false);
        _surface.SetCleared(false);
    }

    private void Raise()
    {
        PresenterCue current = CurrentCue();
        // The next cue is derived from the same snapshot as the current one, so the two always
        // agree.
        SlideChanged?.Invoke(this, new PresenterSlideEventArgs { Current = current, Next = Following(current) });
    }

    private PresenterCue CurrentCue()
    {
        if (_index < 0 || _index >= _lines.Count)
        {
            // A cue with only ItemIndex -1 set. Following returns null for it.
            return new PresenterCue { ItemIndex = -1 };
        }

        PresenterLine line = _lines[_index];
        // The surface's slide index and count are clamped to zero or more.
        return new PresenterCue
        {
            ItemIndex = _index,
            Title = line.Title ?? string.Empty,
            Kind = line.Kind ?? string.Empty,
            SlideIndex = System.Math.Max(0, _surface.SlideIndex),
            SlideCount = System.Math.Max(0, _surface.SlideCount),
            SlidesReady = _surface.SlidesReady,
            Black = _black,
            Cleared = _cleared
        };
    }

    private PresenterCue? Following(PresenterCue current)
    {
        if (current.ItemIndex < 0)
        {
            return null;
        }

        // Another slide of the same item comes first. For example, slide 2 of 4 gives a next cue
        // of slide 3 on the same item, while slide 3 of 4 gives the next line. Black and Cleared
        // are left false on both kinds of next cue.
        if (current.SlidesReady && current.SlideIndex + 1 < current.SlideCount)
        {
            return new PresenterCue
            {
                ItemIndex = current.ItemIndex,
                Title = current.Title,
                Kind = current.Kind,
                SlideIndex = current.SlideIndex + 1,
                SlideCount = current.SlideCount,
                SlidesReady = true
            };
        }

        int nextIndex = current.ItemIndex + 1;
        if (nextIndex >= _lines.Count)
        {
            return null;
        }

        PresenterLine next = _lines[nextIndex];
        // The next line's slides are unknown until it is laid, so its cue carries slide 0, count 0
        // and SlidesReady false.
        return new PresenterCue
        {
            ItemIndex = nextIndex,
            Title = next.Title ?? string.Empty,
            Kind = next.Kind ?? string.Empty,
            SlideIndex = 0,
            SlideCount = 0,
            SlidesReady = false
        };
    }
}
