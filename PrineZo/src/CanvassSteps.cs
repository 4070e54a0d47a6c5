namespace PrineZo
{
    /// <summary>
    /// Which step of the walk-planning wizard to show, and when it may move on.
    /// </summary>
    public static class CanvassSteps
    {
        /// <summary>
        /// The number of steps in the wizard.
        /// </summary>
        public const int Count = 6;

        /// <summary>
        /// The step to open at, from what has been set up for the area so far.
        /// </summary>
        public static int ForArea(bool hasArea, bool hasShape, int streets, int assignedStreets, int stops)
        {
            if (!hasArea)
            {
                // With no area yet, the wizard opens at step three if a shape has been drawn, and
                // at step one if not.
                return hasShape ? 3 : 1;
            }

            if (streets <= 0 && stops <= 0)
            {
                // An area with no streets and no stops opens at step four.
                return 4;
            }

            // Every street must be assigned, and there must be at least one, for the wizard to
            // open at the last step; otherwise it opens at step five.
            return streets > 0 && assignedStreets >= streets ? Count : 5;
        }

        /// <summary>Next is always allowed on steps one and five, on step two once there is a shape, on step three once there is an area, and on step four once loaded.</summary>
        public static bool AllowNext(int step, bool hasShape, bool hasArea, bool loaded)
        {
            if (step == 1 || step == 5)
            {
                return true;
            }

            if (step == 2)
            {
                return hasShape;
            }

            if (step == 3)
            {
                return hasArea;
            }

            if (step == 4)
            {
                return loaded;
            }

            // Any other step, the last one included, never allows Next.
            return false;
        }
    }
}
