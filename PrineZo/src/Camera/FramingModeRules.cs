namespace PrineZo.Camera
{
    /// <summary>
    /// Whether a booth photographs one person or two or more together. Pure decisions,
    /// kept separate so they can be tested without a camera.
    /// </summary>
    public static class FramingModeRules
    {
        /// <summary>
        /// True for the station that is always one person: check-in.
        /// </summary>
        public static bool AlwaysSingle(CameraPhotoContext context)
        {
            // The check-in station forces single framing whatever is expected or chosen.
            ArgumentNullException.ThrowIfNull(context);
            return context.Station == CameraStation.CheckIn;
        }

        /// <summary>
        /// The mode to expect before any faces are counted: single at check-in or when fewer
        /// than two people are expected, otherwise group.
        /// </summary>
        public static FramingMode Expected(CameraPhotoContext context)
        {
            ArgumentNullException.ThrowIfNull(context);
            // An expected count of zero, one or a negative number all give single.
            return AlwaysSingle(context) || context.ExpectedPeople < 2
                ? FramingMode.Single
                : FramingMode.Group;
        }

        /// <summary>
        /// The mode a photo is framed as: always single at check-in; otherwise the
        /// operator's choice when there is one; otherwise group at the directory station
        /// when two or more faces are seen, or none are seen while two or more are expected.
        /// </summary>
        public static FramingMode Decide(CameraPhotoContext context, int faceCount, FramingMode? chosen)
        {
            ArgumentNullException.ThrowIfNull(context);
            // Check-in comes first, so an operator's choice of group never takes effect there.
            if (AlwaysSingle(context))
            {
                return FramingMode.Single;
            }
            if (chosen.HasValue)
            {
                return chosen.Value;
            }

            // With nothing seen yet, trust the expected count rather than waiting for a
            // second face.
            if (context.Station == CameraStation.Directory
                && (faceCount >= 2 || (faceCount == 0 && context.ExpectedPeople >= 2)))
            {
                // Other stations than check-in and directory reach here only without a choice, and
                // always fall through to single.
                return FramingMode.Group;
            }

            return FramingMode.Single;
        }

        /// <summary>
        /// True when faces are seen and their count differs from the expected number of
        /// people. Never true at check-in.
        /// </summary>
        public static bool CountMismatch(CameraPhotoContext context, int faceCount)
        {
            ArgumentNullException.ThrowIfNull(context);
            // With no faces seen there is nothing to compare yet, so zero faces is never a
            // mismatch.
            return !AlwaysSingle(context) && faceCount > 0 && faceCount != context.ExpectedPeople;
        }
    }
}
