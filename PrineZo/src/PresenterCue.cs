using System.Drawing;

namespace PrineZo;

/// <summary>
/// One line of the presenter's order: a plan item or a header, with the preview
/// model and the badge drawn beside it.
/// </summary>
public sealed class PresenterLine
{
    /// <summary>
    /// A header line is a section title, not a plan item.
    /// </summary>
    public bool Header { get; init; }
    public int ItemId { get; init; }
    public int PlanId { get; init; }

    /// <summary>Seconds before auto-follow moves on, or null when the line has none.</summary>
    public int? FollowDelaySeconds { get; init; }

    /// <summary>A copy of this line carrying another preview model.</summary>
    public PresenterLine WithModel(WorshipPreviewModel model) => new()
    {
        Title = Title,
        Kind = Kind,
        Model = model,
        TypeName = TypeName,
        Detail = Detail,
        Badge = Badge,
        BadgeBack = BadgeBack,
        BadgeFore = BadgeFore,
        Clock = Clock,
        Header = Header,
        ItemId = ItemId,
        PlanId = PlanId,
        FollowDelaySeconds = FollowDelaySeconds
    };

    public string Title { get; init; } = string.Empty;
    public string Kind { get; init; } = string.Empty;
    public WorshipPreviewModel Model { get; init; } = new WorshipPreviewModel();
    public string TypeName { get; init; } = string.Empty;
    public string Detail { get; init; } = string.Empty;
    public string Badge { get; init; } = string.Empty;
    /// <summary>
    /// The default badge colours are a pale green background with dark green text.
    /// </summary>
    public Color BadgeBack { get; init; } = Color.FromArgb(223, 243, 228);
    public Color BadgeFore { get; init; } = Color.FromArgb(14, 77, 31);
    public string Clock { get; init; } = string.Empty;
}

/// <summary>
/// One screen's worth of the presenter's state: what is on it, how many slides it
/// has, which plan line it belongs to, whether the service is black or cleared.
///
/// It is a snapshot, not a handle: nothing may cache a live pointer into the state
/// the presenter owns, because the next script change or service load would strand
/// it. Build, hand over by value, forget.
/// </summary>
public sealed class PresenterCue
{
    /// <summary>The plan line, or -1 when nothing is scheduled.</summary>
    public int ItemIndex { get; init; } = -1;

    public string Title { get; init; } = string.Empty;
    public string Kind { get; init; } = string.Empty;

    /// <summary>Which slide this screen is on.</summary>
    public int SlideIndex { get; init; }

    /// <summary>
    /// Zero only means "none" once SlidesReady is true.
    /// </summary>
    public int SlideCount { get; init; }

    /// <summary>
    /// False while this screen's slides are still arriving. A count of zero then
    /// means the slides have not come back yet, not that the screen has none.
    /// </summary>
    public bool SlidesReady { get; init; }

    /// <summary>
    /// The screen is black, not paused.
    /// </summary>
    public bool Black { get; init; }

    /// <summary>
    /// The service was turned off. Kept apart from Black so a consumer can draw the
    /// two differently.
    /// </summary>
    public bool Cleared { get; init; }
}

/// <summary>
/// <see cref="Current"/> is what is on screen and on air. <see cref="Next"/> is what
/// follows it, or null when nothing can follow. Knowing what comes next lets a
/// consumer show text that crosses a slide without reading back into the state the
/// presenter owns.
/// </summary>
public sealed class PresenterSlideEventArgs : EventArgs
{
    /// <summary>
    /// Required, so an event can never arrive without a current screen.
    /// </summary>
    public required PresenterCue Current { get; init; }
    public PresenterCue? Next { get; init; }
}
