using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// A slide as read from an existing deck.
/// </summary>
public sealed class AnnouncementSeenSlide
{
    public int Number { get; init; }

    public int SlideId { get; init; }

    public AnnouncementSlideKind Kind { get; init; }

    /// <summary>
    /// Whether a slide in an existing deck carries the mark that LorleVel generated it.
    /// </summary>
    public bool GeneratedByLorleVel { get; init; }

    public string Title { get; init; } = string.Empty;

    public string Text { get; init; } = string.Empty;

    /// <summary>
    /// The marker read from the slide; empty when it has none.
    /// </summary>
    public string Marker { get; init; } = string.Empty;

    public string EventId { get; init; } = string.Empty;

    public IReadOnlyList<AnnouncementAttendance.TextBox> Boxes { get; init; } =
        Array.Empty<AnnouncementAttendance.TextBox>();
}
