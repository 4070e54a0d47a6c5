namespace PrineZo;

/// <summary>
/// What to do when somebody double-clicks a slide in the presenter preview.
///
/// On Air and Preview are independent: going live promotes the clicked line and
/// leaves Preview where it is. Places outside the plan act on nothing.
/// </summary>
public static class PresenterPreviewGoLive
{
    public readonly struct Decision
    {
        /// <summary>False when there is nothing to act on — a row with no slide to show.</summary>
        public bool Act { get; init; }

        /// <summary>
        /// True when the operator is starting to present.
        /// </summary>
        public bool Start { get; init; }

        /// <summary>True when something is already on air and the clicked line should follow it.</summary>
        public bool UseNext { get; init; }

        /// <summary>The clicked plan line.</summary>
        public int Item { get; init; }

        /// <summary>Preview slide within that item.</summary>
        public int Slide { get; init; }
    }

    /// <summary>
    /// Nothing on air starts the service at the clicked line and slide; with something
    /// already on air, <see cref="Decision.UseNext"/> is set instead. In both cases
    /// <see cref="Decision.Slide"/> says where Preview points, never below 0.
    /// </summary>
    public static Decision Choose(bool onAir, int previewItem, int previewSlide, int lineCount, bool songComplete = false)
    {
        if (lineCount <= 0 || previewItem < 0 || previewItem >= lineCount)
        {
            // A row outside the plan acts on nothing. Item is -1 so that it can never be taken for
            // a real line.
            return new Decision { Act = false, Item = -1, Slide = 0 };
        }

        // The slide is clamped only at the low end. An index past the end of the item is left for
        // the caller.
        int slide = previewSlide < 0 ? 0 : previewSlide;
        if (!onAir)
        {
            return new Decision { Act = true, Start = true, UseNext = false, Item = previewItem, Slide = slide };
        }

        // songComplete does not change the decision. Anything on air always leads to UseNext.
        return new Decision { Act = true, Start = false, UseNext = true, Item = previewItem, Slide = slide };
    }
}
