namespace PrineZo.Camera
{
    /// <summary>
    /// Whether a group of two or more has stopped moving between preview frames, so that
    /// the picture is taken while everybody is still.
    ///
    /// The meter keeps the most recent preview frames (three by default) and reports the
    /// group as still once all of them are buffered and the movement across them is under
    /// the thresholds.
    /// </summary>
    public sealed class GroupStillnessMeter
    {
        private readonly int _pictures;
        private readonly double _maxShift;
        private readonly double _maxSizeChange;
        private readonly Queue<IReadOnlyList<FaceBox>> _recent = new Queue<IReadOnlyList<FaceBox>>();

        public GroupStillnessMeter(int pictures = 3, double maxShift = 0.12, double maxSizeChange = 0.08)
        {
            // At least two frames are needed to measure any movement, so smaller counts are raised
            // to two.
            _pictures = Math.Max(2, pictures);
            _maxShift = maxShift;
            _maxSizeChange = maxSizeChange;
        }

        /// <summary>
        /// One preview frame's faces, keeping only the most recent frames. A frame with no
        /// faces, or with a different number of faces than the buffered ones, starts the
        /// run again.
        /// </summary>
        public void Add(IReadOnlyList<FaceBox> members)
        {
            if (members is null || members.Count == 0)
            {
                _recent.Clear();
                return;
            }

            // Frames are matched face to face, so a changed count would pair the wrong people; the
            // run starts again.
            if (_recent.Count > 0 && _recent.Peek().Count != members.Count)
            {
                _recent.Clear();
            }

            _recent.Enqueue(members);
            // Only the newest frames are kept, so stillness is judged on the latest run alone.
            while (_recent.Count > _pictures)
            {
                _recent.Dequeue();
            }
        }

        /// <summary>The largest shift across the buffered frames.</summary>
        public double Motion => GroupMotion(_recent.ToArray()).Shift;

        /// <summary>
        /// True once the full buffer exists and both the positional shift and the largest
        /// size swing across it are under the group thresholds.
        /// </summary>
        public bool IsStill
        {
            get
            {
                IReadOnlyList<FaceBox>[] pictures = _recent.ToArray();
                // A part-filled buffer is never still, so after any restart the group must hold
                // for the full count of frames.
                if (pictures.Length < _pictures)
                {
                    return false;
                }

                (double shift, double resize) = GroupMotion(pictures);
                return shift <= _maxShift && resize <= _maxSizeChange;
            }
        }

        /// <summary>
        /// The largest movement of each face in the first picture against the nearest face
        /// in each later picture, by shift as a share of the faces' height and by size
        /// change. The maximum rather than an average, which would let one bad frame pass
        /// for steadiness.
        /// </summary>
        public static (double Shift, double Resize) GroupMotion(IReadOnlyList<IReadOnlyList<FaceBox>> pictures)
        {
            if (pictures is null || pictures.Count < 2)
            {
                // Fewer than two frames cannot show stillness, so the largest value makes every
                // threshold fail.
                return (double.MaxValue, double.MaxValue);
            }

            double shift = 0;
            double resize = 0;
            foreach (FaceBox first in pictures[0])
            {
                for (int i = 1; i < pictures.Count; i++)
                {
                    if (pictures[i].Count == 0)
                    {
                        return (double.MaxValue, double.MaxValue);
                    }

                    // Each first-frame face is matched to its nearest face by city-block distance;
                    // two faces may match the same one.
                    FaceBox other = pictures[i]
                        .OrderBy(f => Math.Abs(f.CenterX - first.CenterX) + Math.Abs(f.CenterY - first.CenterY))
                        .First();
                    // Shift is divided by the mean height of the pair, so the same movement counts
                    // less for bigger, nearer faces; 1e-6 guards zero heights.
                    double size = Math.Max(1e-6, (first.Height + other.Height) / 2);
                    double dx = other.CenterX - first.CenterX;
                    double dy = other.CenterY - first.CenterY;
                    shift = Math.Max(shift, Math.Sqrt(dx * dx + dy * dy) / size);
                    // Example: heights 0.10 and 0.11 give 0.11 / 0.10 - 1 = 0.10, over the default
                    // 0.08.
                    resize = Math.Max(resize, (Math.Max(first.Height, other.Height)
                        / Math.Max(1e-6, Math.Min(first.Height, other.Height))) - 1);
                }
            }

            return (shift, resize);
        }
    }
}
