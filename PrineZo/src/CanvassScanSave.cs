namespace PrineZo
{
    /// <summary>
    /// Works out what actually gets saved once the type has had their say. A block that was not confirmed, or that has
    /// no stop behind it, simply is not there.
    /// </summary>
    public static class CanvassScanSave
    {
        /// <summary>
        /// Only confirmed blocks with a stop are kept, and of those only the ones with a known result or with both a first
        /// and a last name.
        /// </summary>
        public static System.Collections.Generic.List<CanvassReviewDoor> Ready(System.Collections.Generic.IEnumerable<CanvassReviewSheet> sheets)
        {
            // A null list, null sheets and null doors all count as nothing to save, never as an
            // error.
            System.Collections.Generic.List<CanvassReviewDoor> saved = new System.Collections.Generic.List<CanvassReviewDoor>();
            if (sheets == null)
            {
                return saved;
            }

            foreach (CanvassReviewSheet sheet in sheets)
            {
                if (sheet?.Doors == null)
                {
                    continue;
                }

                foreach (CanvassReviewDoor door in sheet.Doors)
                {
                    // Without a stop there is no address for the entry to be saved against, so
                    // confirming it is not enough.
                    if (door == null || !door.Confirmed || door.StopId <= 0)
                    {
                        continue;
                    }

                    // Names made only of spaces do not count, and both names are needed; a first
                    // name alone with an unknown result is not saved.
                    bool named = (door.First ?? string.Empty).Trim().Length > 0 && (door.Last ?? string.Empty).Trim().Length > 0;
                    if (CanvassResults.IsKnown(door.Result) || named)
                    {
                        saved.Add(door);
                    }
                }
            }

            return saved;
        }
    }
}
