namespace PrineZo;

/// <remarks>
/// Which face the slide list's thumbnails belong on. A preview can finish after the operator
/// has moved on, so a result may only be applied while it still describes the item on screen.
/// </remarks>
public static class PresenterSlideChoice
{
    /// <summary>
    /// What the on-air list shows for one item. A heading row clears it; an index outside
    /// the list is ignored.
    /// </summary>
    public static PresenterSlideList ForItem(bool heading, int index, int count)
    {
        if (index < 0 || index >= count)
        {
            return PresenterSlideList.Ignore;
        }

        if (heading)
        {
            return PresenterSlideList.Clear;
        }

        return PresenterSlideList.Show;
    }

    /// <summary>
    /// A thumbnail is applied only if it is from the current wave and for the item still shown;
    /// late results are dropped.
    /// </summary>
    public static bool ThumbApplies(int wave, int currentWave, int item, int shownItem, bool hasImage)
    {
        // A shownItem below zero means nothing is on air, so no thumbnail applies.
        return hasImage && shownItem >= 0 && wave == currentWave && item == shownItem;
    }
}
