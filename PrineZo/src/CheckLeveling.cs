namespace PrineZo
{
    /// <summary>
    /// The correction one check needs so it is stood upright in the frame.
    /// </summary>
    public readonly struct CheckLeveling
    {
        /// <summary>
        /// Only stores the values. Total is taken as given and is not checked against cardinal plus
        /// fine.
        /// </summary>
        public CheckLeveling(int cardinalClockwiseDegrees, double fineClockwiseDegrees, double totalClockwiseDegrees)
        {
            CardinalClockwiseDegrees = cardinalClockwiseDegrees;
            FineClockwiseDegrees = fineClockwiseDegrees;
            TotalClockwiseDegrees = totalClockwiseDegrees;
        }

        public int CardinalClockwiseDegrees { get; }

        public double FineClockwiseDegrees { get; }

        public double TotalClockwiseDegrees { get; }

        /// <summary>
        /// Whether the total turn is large enough to change the image.
        /// </summary>
        public bool ChangesPixels => System.Math.Abs(TotalClockwiseDegrees) >= 0.4;

        /// <summary>
        /// A zero turn in every part, so ChangesPixels is false.
        /// </summary>
        public static CheckLeveling None { get; } = new CheckLeveling(0, 0, 0);
    }

    /// <summary>
    /// The rectangle the source matched and the size it would have been
    /// uprighted at.
    /// </summary>
    public readonly struct CheckFrame
    {
        public CheckFrame(double centerX, double centerY, double longDegrees, double longSide, double shortSide)
        {
            CenterX = centerX;
            CenterY = centerY;
            LongDegrees = longDegrees;
            LongSide = longSide;
            ShortSide = shortSide;
        }

        /// <summary>Center of the matched rectangle in the source's own pixels.</summary>
        public double CenterX { get; }

        public double CenterY { get; }

        /// <summary>The angle of the long side.</summary>
        public double LongDegrees { get; }

        /// <summary>Length of the long side.</summary>
        public double LongSide { get; }

        public double ShortSide { get; }

        /// <summary>
        /// All zeros, including both sides.
        /// </summary>
        public static CheckFrame Empty { get; } = new CheckFrame(0, 0, 0, 0, 0);
    }
}
