namespace PrineZo.Camera
{
    /// <summary>
    /// One frame of a best-shot burst: how sharp its faces are and how much of the group
    /// is there at all.
    /// </summary>
    public sealed class BurstShot
    {
        public int Index { get; init; }

        /// <summary>
        /// The number of faces found in the frame. It is capped at the expected group size
        /// before frames are compared, so extra detections cannot outscore a full group.
        /// </summary>
        public int FaceCount { get; init; }

        /// <summary>Mean face sharpness, from <see cref="FramePixels.Sharpness"/>.</summary>
        public double Sharpness { get; init; }

        /// <summary>
        /// How much fine detail the eyes have, as a share of the face's own sharpness
        /// (<see cref="BestShotPicker.EyeDetail"/>).
        /// </summary>
        public double EyeDetail { get; init; }

        /// <summary>
        /// How far the faces moved between this shot and the one before it, as a share of a
        /// face's height (<see cref="GroupStillnessMeter.GroupMotion"/>). Zero for the first.
        /// </summary>
        public double Motion { get; init; }
    }

    /// <summary>
    /// Picks the winner of a best-shot burst.
    ///
    /// The score combines three things: sharpness relative to the burst's sharpest shot,
    /// a penalty for movement since the previous shot, and a bonus for detail in the eyes
    /// relative to the burst's best eyes.
    /// </summary>
    public static class BestShotPicker
    {
        /// <summary>
        /// The score a shot loses when its motion is at or above <see cref="FullMotion"/>.
        /// </summary>
        public const double MotionWeight = 0.5;

        /// <summary>
        /// The score a shot gains when its eye detail matches the best in the burst.
        /// </summary>
        public const double EyeWeight = 0.2;

        /// <summary>
        /// The motion, as a share of a face's height, at which the full motion penalty
        /// applies.
        /// </summary>
        public const double FullMotion = 0.15;

        /// <summary>The score a shot is ranked by: higher is better.</summary>
        public static double Score(IReadOnlyList<BurstShot> shots, BurstShot shot)
        {
            ArgumentNullException.ThrowIfNull(shots);
            ArgumentNullException.ThrowIfNull(shot);

            // Sharpness is taken relative to the burst's own sharpest shot: the values move
            // with the whole burst (exposure, the size of the faces), so a fixed constant
            // would mean something else in the next burst.
            double sharpest = Math.Max(1e-9, shots.Max(s => s.Sharpness));
            // Eye detail is compared with the burst's best, and with no eye detail anywhere the
            // eye bonus is zero for every shot.
            double eyes = shots.Max(s => s.EyeDetail);
            double eyeShare = eyes > 1e-9 ? shot.EyeDetail / eyes : 0;

            // Motion is linear up to FullMotion and capped there: 0.075 costs 0.25 and anything
            // from 0.15 costs the full 0.5.
            double settling = Math.Min(1, shot.Motion / FullMotion);
            // A still, sharpest shot with the best eyes scores 1.2; a moving one can go as low as
            // -0.5.
            return shot.Sharpness / sharpest - MotionWeight * settling + EyeWeight * eyeShare;
        }

        /// <summary>
        /// The shot to keep from a burst: the best scored one among those with the most of
        /// the expected group in it.
        ///
        /// Face counts are capped at the expected group size before comparing. Among frames
        /// with the same count, the higher score wins and the earlier frame wins a tie.
        /// </summary>
        /// <param name="expectedPeople">The group size this booth is asking for; at least 1.</param>
        public static BurstShot Pick(IReadOnlyList<BurstShot> shots, int expectedPeople)
        {
            if (shots is null || shots.Count == 0)
            {
                throw new ArgumentException("A burst needs at least one photo.", nameof(shots));
            }

            int want = Math.Max(1, expectedPeople);
            // Capping the count means a frame with more faces than wanted ranks no higher than a
            // full group.
            int bestCount = shots.Max(s => Math.Min(s.FaceCount, want));

            // This starting value is always replaced, since the first candidate beats
            // double.MinValue.
            BurstShot best = shots[0];
            double bestScore = double.MinValue;
            // Only frames with the best capped count compete, so a sharper frame missing a person
            // never wins.
            foreach (BurstShot shot in shots.Where(s => Math.Min(s.FaceCount, want) == bestCount).OrderBy(s => s.Index))
            {
                double score = Score(shots, shot);

                // Only a strictly higher score replaces an earlier shot.
                if (score > bestScore + 1e-9)
                {
                    best = shot;
                    bestScore = score;
                }
            }

            return best;
        }

        /// <summary>A log line describing the burst and the shot kept.</summary>
        public static string Explain(IReadOnlyList<BurstShot> shots, BurstShot best)
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            string all = string.Join("; ", shots.Select(s => string.Format(culture,
                "#{0}: {1} face(s), sharp {2:0}, motion {3:0.00}, eyes {4:0.00}, score {5:0.00}",
                s.Index + 1, s.FaceCount, s.Sharpness, s.Motion, s.EyeDetail, Score(shots, s))));
            // Indexes are shown counting from one.
            return "kept photo " + (best.Index + 1) + " of " + shots.Count + " (" + all + ")";
        }

        /// <summary>
        /// One frame's measurements, from its pixels and the faces a detector found in them.
        /// </summary>
        public static BurstShot Measure(int index, FramePixels photo, IReadOnlyList<FaceBox> faces, IReadOnlyList<FaceBox>? before)
        {
            ArgumentNullException.ThrowIfNull(photo);

            if (faces is null || faces.Count == 0)
            {
                // Nobody found: no faces and the full motion penalty.
                return new BurstShot { Index = index, FaceCount = 0, Motion = BestShotPicker.FullMotion };
            }

            double sharpness = faces.Average(f => photo.Sharpness(f));
            double eyes = faces.Average(f => EyeDetail(photo, f));
            double motion = before is null || before.Count == 0
                ? 0
                : Math.Min(0.3, GroupStillnessMeter.GroupMotion([before, faces]).Shift);
            return new BurstShot
            {
                Index = index,
                FaceCount = faces.Count,
                Sharpness = sharpness,
                EyeDetail = eyes,
                Motion = motion,
            };
        }

        /// <summary>
        /// How much fine detail is in a face's eyes, as a share of the face's own sharpness.
        ///
        /// The eye positions come from the face's landmarks. A face with no landmarks scores
        /// 0 rather than guessing where the eyes are.
        /// </summary>
        public static double EyeDetail(FramePixels photo, FaceBox face)
        {
            ArgumentNullException.ThrowIfNull(photo);
            ArgumentNullException.ThrowIfNull(face);

            // Eye positions are read as the first four landmark values: x and y of one eye, then
            // of the other.
            if (face.Landmarks is null)
            {
                return 0;
            }

            double faceSharpness = photo.Sharpness(face);
            if (faceSharpness <= 1e-9)
            {
                return 0;
            }

            // Eye-sized boxes around each eye, 22% of the face's width each.
            double edge = face.Width * 0.22;
            // The box height is scaled by the picture's aspect so the eye box is square in pixels.
            double edgeY = edge * photo.Width / photo.Height;
            double sum = 0;
            for (int eye = 0; eye < 2; eye++)
            {
                double eyeX = face.Landmarks[eye * 2];
                double eyeY = face.Landmarks[eye * 2 + 1];
                sum += photo.Sharpness(new FaceBox(eyeX - edge / 2, eyeY - edgeY / 2, edge, edgeY, 1));
            }

            // The mean of the two eye boxes over the face's sharpness, so a value above 1 means
            // eyes sharper than the face overall.
            return (sum / 2) / faceSharpness;
        }
    }
}
