// PrineZo · ANNOUNCEMENT SLIDE REFS AND RESULTS
//
// The small shapes passed between the slide service and the pure rules.
namespace PrineZo;

using System.Collections.Generic;

/// <summary>
/// Positions change with every reorder, so SlideId is what identifies a slide across them.
/// </summary>
public sealed class AnnouncementSlideRef
{
    /// <summary>1-based presentation position.</summary>
    public int Index { get; init; }

    /// <summary>Office slide id — the one number that survives reordering.</summary>
    public int SlideId { get; init; }
}

/// <summary>
/// The result of a slide write: the slide number and an error text.
/// </summary>
public sealed class AnnouncementWriteResult
{
    public int Number { get; init; }

    public string Error { get; init; } = string.Empty;
}

/// <summary>
/// Which slide a write should act on, given where the number says it is and where
/// the ID says it went.
/// </summary>
public static class AnnouncementSlideTarget
{
    /// <summary>
    /// The slide's current position by ID, else the requested number. An ID that no
    /// longer exists in this presentation also falls back to the number.
    /// </summary>
    public static int Resolve(int requestedNumber, int requestedSlideId, IReadOnlyList<AnnouncementSlideRef>? live)
    {
        // Slide ids of 0 or less are never looked up; the number is used directly.
        if (requestedSlideId > 0 && live is not null)
        {
            for (var index = 0; index < live.Count; index++)
            {
                var current = live[index];
                // Entries with a non-positive index are skipped, so a bad entry falls back to the
                // number.
                if (current is not null && current.SlideId == requestedSlideId && current.Index > 0)
                {
                    return current.Index;
                }
            }
        }
        return requestedNumber;
    }
}

/// <summary>
/// What a slide preview shows: its title, its detail line, and whether it is a
/// church-contact slide rather than a photo slide with a title band.
/// </summary>
public sealed class AnnouncementSlidePreview
{
    public string Title { get; init; } = string.Empty;

    public string Detail { get; init; } = string.Empty;

    public bool ChurchContact { get; init; }
}
