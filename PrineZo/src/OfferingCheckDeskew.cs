/*
 * Estimates how a scanned check image is turned and tilted from its ink, and rotates the bitmap to
 * match. Each public measure converts the bitmap to 32-bit ARGB if needed and samples dark pixels
 * into a point cloud, then works only on those points. A minimum-area rectangle around dense ink
 * gives the long-side tilt, projection histograms give line angles, and a coarse run grid looks
 * for a busy MICR-like band and an amount-box region to tell which way is up. Results are
 * clockwise screen degrees, split into a quarter turn plus a fine angle in CheckLeveling, which
 * RotateClockwise applies to pixels.
 */
namespace PrineZo
{
    public static class OfferingCheckDeskew
    {
        public const double MaximumFineDegrees = 45;
        /// <summary>
        /// Half-width of MeasureFine's coarse search: round(47 / 0.5) gives 94 steps each side, so
        /// angles from -47 to 47 in half-degree steps are tried.
        /// </summary>
        private const double FineSearchDegrees = 47;

        /// <summary>
        /// Any rotation smaller than this in magnitude is treated as no rotation by the level,
        /// residual and writing measures and by DescribeCorrection.
        /// </summary>
        public const double MinimumFineDegrees = 0.5;
        /// <summary>
        /// Aspect ratio that earns the full 100 proportion points in TryScoreUpright; the points
        /// fall linearly to zero at 1.5 away from it.
        /// </summary>
        private const double IdealAspect = 2.15;
        /// <summary>
        /// Long-to-short bounds a shape must fall within to count as a check, both for the frame
        /// rectangle and for the scored ink box.
        /// </summary>
        private const double MinimumAspect = 1.65;
        private const double MaximumAspect = 3.15;
        /// <summary>
        /// A turned candidate must score at least 15 percent above the unturned ink before
        /// TryPickUpright overrides a scan that already scores as MICR-upright.
        /// </summary>
        private const double CardinalWinMargin = 1.15;

        /// <summary>
        /// Largest tilt in degrees still levelled directly as a residual; steeper long sides go to
        /// the diagonal handling.
        /// </summary>
        private const double ResidualLimitDegrees = 32;
        /// <summary>
        /// A long side within this many degrees of vertical counts as a sideways check.
        /// </summary>
        private const double SidewaysEdgeDegrees = 15;
        /// <summary>
        /// A long side tilted more than this, and not sideways, is diagonal; MicrBottomTurn then
        /// attempts no MICR turn.
        /// </summary>
        private const double LevelEdgeDegrees = 20;
        /// <summary>
        /// Factor by which the best projection score must exceed the unrotated score before a fine
        /// angle is accepted.
        /// </summary>
        private const double FineScoreMargin = 1.8;

        /// <summary>
        /// Maps any angle into (-180, 180]. C# % keeps the sign of the dividend, so both
        /// corrections are needed: 270 becomes -90, -190 becomes 170, and -180 becomes 180.
        /// </summary>
        public static double NormalizeDegrees(double degrees)
        {
            double value = degrees % 360;
            if (value > 180) value -= 360;
            if (value <= -180) value += 360;
            return value;
        }

        /// <summary>
        /// Returns the leveling from TryMeasureCheck, folding both failure and an already upright
        /// scan into CheckLeveling.None, so callers cannot tell those two apart.
        /// </summary>
        public static CheckLeveling MeasureOrientation(System.Drawing.Bitmap source)
        {
            CheckLeveling leveling;
            bool alreadyUpright;
            if (!TryMeasureCheck(source, out leveling, out alreadyUpright)) return CheckLeveling.None;
            if (alreadyUpright) return CheckLeveling.None;
            return leveling;
        }

        /// <summary>
        /// Measures the clockwise correction for a check scan. It tries the tilt of the dense-ink
        /// rectangle first, and falls back to trying each quarter turn about the image centre when
        /// no check-shaped rectangle fits or neither of its candidates scores. Returns false when
        /// the image is under 80x48, has fewer than 80 ink points, or neither method decides.
        /// alreadyUpright is set when a method finds that no rotation is needed.
        /// </summary>
        public static bool TryMeasureCheck(System.Drawing.Bitmap source, out CheckLeveling leveling, out bool alreadyUpright)
        {
            leveling = CheckLeveling.None;
            alreadyUpright = false;
            if (source == null || source.Width < 80 || source.Height < 48) return false;
            System.Drawing.Bitmap borrowed;
            // BorrowArgb returns null when the source is already 32bpp ARGB, so this using only
            // disposes a temporary copy; borrowed is the bitmap actually sampled either way.
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                // With fewer than 80 sampled ink points the call reports failure.
                if (ink.Length < 80) return false;
                // Rectangle-based measuring first; fall back to the cardinal sweep.
                if (TryMeasureByRectangle(ink, out leveling, out alreadyUpright)) return true;
                // The fallback pivots on the image centre rather than the ink centroid. Every
                // candidate uses the same centre, so the quarter turn and the fine angle compose
                // into one rotation.
                double centerX = borrowed.Width / 2.0;
                double centerY = borrowed.Height / 2.0;
                int cardinal;
                double fine;
                if (!TryPickUpright(ink, centerX, centerY, out cardinal, out fine)) return false;
                // Example: cardinal 270 with fine -3 gives NormalizeDegrees(267) = -93.
                double total = NormalizeDegrees(cardinal + fine);
                if (System.Math.Abs(total) < 0.4)
                {
                    alreadyUpright = true;
                    leveling = CheckLeveling.None;
                    return true;
                }
                leveling = new CheckLeveling(cardinal, fine, total);
                return true;
            }
        }

        /// <summary>
        /// Minimum-area rectangle around the dense ink; LongDegrees gives the tilt of its long side.
        /// </summary>
        public static bool TryGetCheckFrame(System.Drawing.Bitmap source, out CheckFrame frame)
        {
            frame = CheckFrame.Empty;
            // Same size and ink-count gates as TryMeasureCheck.
            if (source == null || source.Width < 80 || source.Height < 48) return false;
            System.Drawing.Bitmap borrowed;
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                if (ink.Length < 80) return false;
                // The rectangle is fitted to DenseInk's filtered points, so specks in nearly empty
                // grid cells do not widen it. Frame coordinates are in the sampled bitmap's
                // pixels.
                return TryCheckFrame(DenseInk(ink), out frame);
            }
        }

        /// <summary>
        /// For a steep diagonal tilt (neither near level nor near sideways), returns the clockwise
        /// rotation that brings the long side near horizontal. Zero when the tilt is small, near
        /// sideways, or no frame is found.
        /// </summary>
        public static double SteepDiagonalUprightDegrees(System.Drawing.Bitmap source)
        {
            CheckFrame frame;
            if (!TryGetCheckFrame(source, out frame)) return 0;
            // Acts only when |LongDegrees| lies strictly between 32 and 75. A long side at 50
            // degrees passes; one at 20 (residual) or 80 (sideways) returns 0.
            double absoluteTilt = System.Math.Abs(frame.LongDegrees);
            double distanceFromSideways = System.Math.Abs(90 - absoluteTilt);
            if (absoluteTilt <= ResidualLimitDegrees || distanceFromSideways <= SidewaysEdgeDegrees)
            {
                return 0;
            }
            // Prefer the full leveling when it also brings the long side near horizontal.
            CheckLeveling leveling;
            bool alreadyUpright;
            // The full measurement is used only when it changes pixels and, added to the frame
            // angle, leaves the long side within 32 degrees of horizontal. For example, a frame at
            // 50 with a total of -50 leaves 0, so -50 is returned.
            if (TryMeasureCheck(source, out leveling, out alreadyUpright) &&
                !alreadyUpright &&
                leveling.ChangesPixels &&
                System.Math.Abs(NormalizeLongSide(frame.LongDegrees + leveling.TotalClockwiseDegrees)) <= ResidualLimitDegrees)
            {
                return leveling.TotalClockwiseDegrees;
            }
            // Fallback: counter-clockwise long side to horizontal.
            double counter = NormalizeDegrees(-frame.LongDegrees);
            if (System.Math.Abs(counter) <= ResidualLimitDegrees) return 0;
            return counter;
        }

        /// <summary>
        /// Small rotation that levels the long side of the check frame, without cardinal snapping.
        /// </summary>
        public static double ResidualLevelDegrees(System.Drawing.Bitmap source)
        {
            CheckFrame frame;
            if (!TryGetCheckFrame(source, out frame)) return 0;
            // Example: a long side at -3.2 degrees yields 3.2 clockwise. Magnitudes under 0.5 or
            // over 32 give 0; steeper tilts are what SteepDiagonalUprightDegrees covers.
            double residual = NormalizeDegrees(-frame.LongDegrees);
            if (System.Math.Abs(residual) < MinimumFineDegrees) return 0;
            if (System.Math.Abs(residual) > ResidualLimitDegrees) return 0;
            return residual;
        }

        /// <summary>
        /// 180 when the MICR line sits on top of the check; otherwise 0.
        /// </summary>
        public static int MicrBottomHalfTurn(System.Drawing.Bitmap source)
        {
            // Drops the 90 and 270 answers of MicrBottomTurn, so callers get only the half-turn
            // decision.
            int turn = MicrBottomTurn(source);
            return turn == 180 ? 180 : 0;
        }

        /// <summary>
        /// Turn that brings the MICR line to the bottom: 180 for a landscape check with the line on top,
        /// 90 or 270 for a sideways check, 0 otherwise.
        /// </summary>
        public static int MicrBottomTurn(System.Drawing.Bitmap source)
        {
            if (source == null || source.Width < 80 || source.Height < 48) return 0;
            System.Drawing.Bitmap borrowed;
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                if (ink.Length < 80) return 0;
                double minX;
                double minY;
                double maxX;
                double maxY;
                // TryInkBounds trims sparse edge rows and columns, so width and height describe
                // the main ink mass rather than outlying specks.
                if (!TryInkBounds(ink, out minX, out minY, out maxX, out maxY)) return 0;
                double width = maxX - minX;
                double height = maxY - minY;
                if (width < 24 || height < 24) return 0;
                CheckFrame frame;
                // TryGetCheckFrame samples the source again, separately from the ink gathered
                // above.
                bool hasFrame = TryGetCheckFrame(source, out frame);
                if (hasFrame)
                {
                    double longTilt = System.Math.Abs(frame.LongDegrees);
                    double tiltFromSidewaysEdge = System.Math.Abs(90 - longTilt);
                    // A long side between 20 and 75 degrees from horizontal is diagonal; no MICR
                    // turn is attempted and 0 is returned.
                    if (longTilt > LevelEdgeDegrees && tiltFromSidewaysEdge > SidewaysEdgeDegrees)
                    {
                        return 0;
                    }
                    // A near-vertical frame whose ink box is at least 5 percent taller than wide
                    // goes straight to the sideways test.
                    if (tiltFromSidewaysEdge <= SidewaysEdgeDegrees && height >= width * 1.05)
                    {
                        return SideMicrTurn(source, ink);
                    }
                }
                // Otherwise the axis-aligned ink box decides. At least 1.25 times wider than tall
                // is landscape, at least 1.25 times taller than wide is sideways, and anything
                // squarer returns 0. Example: 600x250 ink gives 2.4, landscape; 300x320 is
                // neither.
                if (width >= height * 1.25)
                {
                    return LandscapeMicrHalfTurn(ink) ? 180 : 0;
                }
                if (height < width * 1.25) return 0;
                return SideMicrTurn(source, ink);
            }
        }

        /// <summary>
        /// For a frame within 15 degrees of vertical, rotates the ink about the frame centre so the
        /// long side becomes exactly vertical, returning the points in scored. Example: LongDegrees
        /// 80 targets 90 and rotates 10 degrees clockwise; -85 targets -90 and rotates -5. Shifts
        /// under 0.5 degrees reuse the input array unchanged.
        /// </summary>
        private static bool TryStraightenSideways(System.Drawing.Bitmap source, System.Drawing.PointF[] ink, out System.Drawing.PointF[] scored)
        {
            scored = System.Array.Empty<System.Drawing.PointF>();
            CheckFrame frame;
            if (!TryGetCheckFrame(source, out frame)) return false;
            double tiltFromSidewaysEdge = System.Math.Abs(90 - System.Math.Abs(frame.LongDegrees));
            if (tiltFromSidewaysEdge > SidewaysEdgeDegrees) return false;
            double targetLongSide = frame.LongDegrees >= 0 ? 90 : -90;
            double rotateBy = NormalizeDegrees(targetLongSide - frame.LongDegrees);
            scored = System.Math.Abs(rotateBy) < MinimumFineDegrees
                ? ink
                : RotatePoints(ink, rotateBy, frame.CenterX, frame.CenterY);
            return true;
        }

        /// <summary>
        /// Small leveling angle for a landscape check, found by projection sharpness; zero unless it
        /// clearly beats no tilt.
        /// </summary>
        public static double LineLevelDegrees(System.Drawing.Bitmap source)
        {
            if (source == null || source.Width < 80 || source.Height < 48) return 0;
            System.Drawing.Bitmap borrowed;
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                if (ink.Length < 80) return 0;
                double minX;
                double minY;
                double maxX;
                double maxY;
                if (!TryInkBounds(ink, out minX, out minY, out maxX, out maxY)) return 0;
                double width = maxX - minX;
                double height = maxY - minY;
                // Only landscape ink boxes, at least 1.25 times wider than tall, are levelled
                // here. The margin flag makes SmallLevelDegrees return 0 unless its angle scores
                // at least 1.8 times the unrotated projection.
                if (width < 24 || height < 24 || width < height * 1.25) return 0;
                return SmallLevelDegrees(ink, requireMargin: true);
            }
        }

        /// <summary>
        /// Dominant line angle of the ink when it is a small residual tilt; zero otherwise.
        /// </summary>
        public static double WritingResidualDegrees(System.Drawing.Bitmap source)
        {
            if (source == null || source.Width < 80 || source.Height < 48) return 0;
            System.Drawing.Bitmap borrowed;
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                if (ink.Length < 80) return 0;
                // MeasureLineAngle yields the clockwise rotation that sharpens horizontal line
                // projections. It is returned as the correction when its magnitude is between 0.5
                // and 32 degrees.
                double angle = MeasureLineAngle(ink);
                if (System.Math.Abs(angle) < MinimumFineDegrees || System.Math.Abs(angle) > ResidualLimitDegrees) return 0;
                return angle;
            }
        }

        /// <summary>
        /// 180 when the ink turned half way shows clearly more rows starting at the left than as scanned.
        /// </summary>
        public static int WritingHalfTurn(System.Drawing.Bitmap source)
        {
            if (source == null || source.Width < 80 || source.Height < 48) return 0;
            System.Drawing.Bitmap borrowed;
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                if (ink.Length < 80) return 0;
                // The ink centroid serves as the pivot for the half turn.
                double centerX = 0;
                double centerY = 0;
                foreach (var point in ink)
                {
                    centerX += point.X;
                    centerY += point.Y;
                }
                centerX /= ink.Length;
                centerY /= ink.Length;
                int upright = LeftStartCount(ink);
                int flipped = LeftStartCount(RotatePoints(ink, 180, centerX, centerY));
                // The turned ink must beat the scan by at least 3 left-starting rows and reach 4.
                // For example, 5 against 2 gives 180, and 5 against 3 gives 0.
                if (flipped >= upright + 3 && flipped >= 4) return 180;
                return 0;
            }
        }

        /// <summary>
        /// Levels by the dominant line angle and picks the half turn with more left-starting rows.
        /// </summary>
        public static bool TryMeasureWriting(System.Drawing.Bitmap source, out CheckLeveling leveling, out bool alreadyUpright)
        {
            leveling = CheckLeveling.None;
            alreadyUpright = false;
            if (source == null || source.Width < 80 || source.Height < 48) return false;
            System.Drawing.Bitmap borrowed;
            using (var argb = BorrowArgb(source, out borrowed))
            {
                var ink = CollectInk(borrowed);
                if (ink.Length < 80) return false;
                double centerX = 0;
                double centerY = 0;
                foreach (var point in ink)
                {
                    centerX += point.X;
                    centerY += point.Y;
                }
                centerX /= ink.Length;
                centerY /= ink.Length;
                // measured is applied as a clockwise rotation to level the dominant lines; the
                // same lines turned a further 180 degrees give the flipped candidate.
                double measured = MeasureLineAngle(ink);
                var upright = System.Math.Abs(measured) < 0.01
                    ? ink
                    : RotatePoints(ink, measured, centerX, centerY);
                var flipped = RotatePoints(ink, measured + 180, centerX, centerY);
                int left = LeftStartCount(upright);
                int right = LeftStartCount(flipped);
                // The flip wins only with at least 3 more left-starting rows. Example: left 4 and
                // right 7 chooses measured + 180.
                double total = right > left + 2
                    ? NormalizeDegrees(measured + 180)
                    : NormalizeDegrees(measured);
                // On this upright path leveling stays CheckLeveling.None.
                if (System.Math.Abs(total) < MinimumFineDegrees)
                {
                    alreadyUpright = true;
                    return true;
                }
                int cardinal;
                double fine;
                // Example: a total of -100 splits into cardinal 270 and fine -10.
                SplitQuarterTurn(total, out cardinal, out fine);
                leveling = new CheckLeveling(cardinal, fine, NormalizeDegrees(cardinal + fine));
                return true;
            }
        }

        /// <summary>
        /// Rotates the source by the correction from MeasureOrientation. Returns false with a null
        /// bitmap when the image is too small or the measured leveling reports that it changes no
        /// pixels. The returned bitmap is new and the caller must dispose it.
        /// </summary>
        public static bool TryLevel(System.Drawing.Bitmap source, out System.Drawing.Bitmap leveled, out CheckLeveling leveling)
        {
            leveled = null;
            leveling = CheckLeveling.None;
            if (source == null || source.Width < 80 || source.Height < 48) return false;
            leveling = MeasureOrientation(source);
            if (!leveling.ChangesPixels)
            {
                leveling = CheckLeveling.None;
                return false;
            }
            // The whole total is applied in one call, so the quarter turn and the fine tilt are
            // resampled in a single drawing pass.
            leveled = RotateClockwise(source, leveling.TotalClockwiseDegrees);
            return true;
        }

        /// <summary>
        /// Renders source rotated clockwise by degrees about its centre onto a canvas just large
        /// enough for the turned rectangle: width|cos|+height|sin| by width|sin|+height|cos|,
        /// rounded up. A 1000x400 scan at 30 degrees needs 1067x847. The transforms act on each
        /// source point in reverse order of the calls: centre it at the origin, rotate, then move
        /// it to the canvas centre. The result is 32bpp ARGB, keeps the source resolution when both
        /// values are positive, and belongs to the caller.
        /// </summary>
        public static System.Drawing.Bitmap RotateClockwise(System.Drawing.Bitmap source, double degrees)
        {
            if (source == null) throw new System.ArgumentNullException("source");
            const System.Drawing.Imaging.PixelFormat output = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            double radians = degrees * System.Math.PI / 180.0;
            double cos = System.Math.Abs(System.Math.Cos(radians));
            double sin = System.Math.Abs(System.Math.Sin(radians));
            int width = source.Width;
            int height = source.Height;
            int newWidth = System.Math.Max(1, (int)System.Math.Ceiling(width * cos + height * sin));
            int newHeight = System.Math.Max(1, (int)System.Math.Ceiling(width * sin + height * cos));
            var rotated = new System.Drawing.Bitmap(newWidth, newHeight, output);
            if (source.HorizontalResolution > 0 && source.VerticalResolution > 0)
            {
                rotated.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            }
            using (var graphics = System.Drawing.Graphics.FromImage(rotated))
            {
                // Corners that the turned image does not cover stay white.
                graphics.Clear(System.Drawing.Color.White);
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.TranslateTransform(newWidth / 2f, newHeight / 2f);
                graphics.RotateTransform((float)degrees);
                graphics.TranslateTransform(-width / 2f, -height / 2f);
                graphics.DrawImage(source, 0, 0, width, height);
                return rotated;
            }
        }

        /// <summary>
        /// Builds a one-sentence summary from the cardinal and fine parts, joined by ", then ".
        /// Example: cardinal 180 with fine -1.23 reads "Offering scan rotated 180 degrees so the
        /// MICR line is at the bottom and the amount box is at the upper right, then leveled by 1.2
        /// degrees counter-clockwise."
        /// </summary>
        public static string DescribeCorrection(CheckLeveling leveling)
        {
            var bits = new System.Collections.Generic.List<string>();
            int cardinal = leveling.CardinalClockwiseDegrees;
            if (cardinal == 180)
                bits.Add("rotated 180 degrees so the MICR line is at the bottom and the amount box is at the upper right");
            else if (cardinal == 90)
                bits.Add("rotated 90 degrees clockwise so the MICR line is at the bottom and the amount box is at the upper right");
            else if (cardinal == 270)
                bits.Add("rotated 90 degrees counter-clockwise so the MICR line is at the bottom and the amount box is at the upper right");
            else if (cardinal != 0)
                bits.Add("rotated " + cardinal.ToString(System.Globalization.CultureInfo.InvariantCulture) + " degrees clockwise");
            // Fine angles under 0.5 degrees are left out. With no cardinal turn as well, the
            // upright message is returned.
            if (System.Math.Abs(leveling.FineClockwiseDegrees) >= MinimumFineDegrees)
            {
                string side = leveling.FineClockwiseDegrees > 0 ? "clockwise" : "counter-clockwise";
                string amount = System.Math.Abs(leveling.FineClockwiseDegrees).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
                bits.Add("leveled by " + amount + " degrees " + side);
            }
            if (bits.Count == 0) return "Offering scan is already upright.";
            return "Offering scan " + string.Join(", then ", bits) + ".";
        }

        /// <summary>
        /// Fits the check frame to dense ink, then ranks the two rotations that level its long
        /// side, 180 degrees apart, and keeps the better one split into a quarter turn and a fine
        /// angle. Returns false when no frame fits or neither candidate scores. alreadyUpright is
        /// set when the chosen rotation is under 0.5 degrees.
        /// </summary>
        private static bool TryMeasureByRectangle(
            System.Drawing.PointF[] ink,
            out CheckLeveling leveling,
            out bool alreadyUpright)
        {
            leveling = CheckLeveling.None;
            alreadyUpright = false;
            CheckFrame frame;
            if (!TryCheckFrame(DenseInk(ink), out frame)) return false;
            // Rank both long-side fixes to choose between them.
            double centerX = 0;
            double centerY = 0;
            foreach (var point in ink)
            {
                centerX += point.X;
                centerY += point.Y;
            }
            // The centroid of all ink, not only the dense points, is the pivot for both
            // candidates.
            centerX /= ink.Length;
            centerY /= ink.Length;
            // Screen rotation that makes the long side left-to-right reading.
            double candidate = NormalizeDegrees(-frame.LongDegrees);
            double first = candidate;
            double second = NormalizeDegrees(candidate + 180);
            // RankUpright adds 5000 when the MICR-like band is found. A score without the band
            // stays below 540: 100 for proportion, at most 80 runs per row times 5, and 40 for
            // occupancy. So a MICR match always outranks a candidate without one.
            double firstRank = RankUpright(ink, first, centerX, centerY);
            double secondRank = RankUpright(ink, second, centerX, centerY);
            // Prefer the first fix unless the flipped one ranks clearly higher.
            if (double.IsNegativeInfinity(firstRank) && double.IsNegativeInfinity(secondRank)) return false;
            // Example: if first ranks 5120 and second 5150, 5150 does not exceed 5160, so first is
            // kept.
            double picked = secondRank > firstRank + 40 ? second : first;
            if (System.Math.Abs(picked) < MinimumFineDegrees)
            {
                alreadyUpright = true;
                return true;
            }
            int cardinal;
            double fine;
            // Example: picked 177 splits into cardinal 180 and fine -3, so the total stays 177.
            SplitQuarterTurn(picked, out cardinal, out fine);
            leveling = new CheckLeveling(cardinal, fine, NormalizeDegrees(cardinal + fine));
            return true;
        }

        /// <summary>
        /// Finds the minimum-area enclosing rectangle by testing a box aligned with each convex
        /// hull edge, since an optimal rectangle has one side on a hull edge. Each test projects
        /// every hull point onto the edge direction and its normal, so the cost grows with the
        /// square of the hull size. The frame is rejected when its short side is under 24, its long
        /// side under 40, or its long-to-short ratio lies outside 1.65 to 3.15.
        /// </summary>
        private static bool TryCheckFrame(System.Drawing.PointF[] points, out CheckFrame frame)
        {
            frame = CheckFrame.Empty;
            var hull = ConvexHull(points);
            if (hull.Length < 3) return false;
            // Minimum-area rectangle around the hull, still only used for orientation.
            double bestArea = double.MaxValue;
            double bestAngle = 0;
            double bestLong = 0;
            double bestShort = 0;
            double bestCenterX = 0;
            double bestCenterY = 0;
            for (int i = 0; i < hull.Length; i++)
            {
                var a = hull[i];
                var b = hull[(i + 1) % hull.Length];
                double edgeX = b.X - a.X;
                double edgeY = b.Y - a.Y;
                double edgeLength = System.Math.Sqrt(edgeX * edgeX + edgeY * edgeY);
                // Edges shorter than half a pixel give no usable direction and are skipped.
                if (edgeLength < 0.5) continue;
                double angle = System.Math.Atan2(edgeY, edgeX);
                double ux = System.Math.Cos(angle);
                double uy = System.Math.Sin(angle);
                double minAlong = double.MaxValue;
                double maxAlong = double.MinValue;
                double minPerp = double.MaxValue;
                double maxPerp = double.MinValue;
                foreach (var point in hull)
                {
                    double along = point.X * ux + point.Y * uy;
                    double perp = -point.X * uy + point.Y * ux;
                    if (along < minAlong) minAlong = along;
                    if (along > maxAlong) maxAlong = along;
                    if (perp < minPerp) minPerp = perp;
                    if (perp > maxPerp) maxPerp = perp;
                }
                double lengthAlong = maxAlong - minAlong;
                double widthPerp = maxPerp - minPerp;
                double area = lengthAlong * widthPerp;
                // Strict less-than keeps the first edge among boxes of equal area.
                if (area <= 0 || area >= bestArea) continue;
                bestArea = area;
                bool alongIsLong = lengthAlong >= widthPerp;
                double dLong = alongIsLong ? lengthAlong : widthPerp;
                double dShort = alongIsLong ? widthPerp : lengthAlong;
                // When the box is longer across the edge than along it, the long side runs along
                // the normal, so a quarter turn is added to the edge angle.
                double longAngle = alongIsLong ? angle : angle + System.Math.PI / 2.0;
                bestLong = dLong;
                bestShort = dShort;
                bestAngle = longAngle;
                double cx = (minAlong + maxAlong) / 2.0;
                double cy = (minPerp + maxPerp) / 2.0;
                // Converts the box centre from edge-aligned coordinates back to image coordinates
                // with the inverse rotation.
                bestCenterX = cx * ux - cy * uy;
                bestCenterY = cx * uy + cy * ux;
            }
            if (bestShort < 24 || bestLong < 40) return false;
            double aspect = bestLong / bestShort;
            if (aspect < MinimumAspect || aspect > MaximumAspect) return false;
            // The long-side angle is folded into (-90, 90] because a side's direction repeats
            // every 180 degrees.
            double longDegrees = NormalizeLongSide(bestAngle * 180.0 / System.Math.PI);
            frame = new CheckFrame(bestCenterX, bestCenterY, longDegrees, bestLong, bestShort);
            return true;
        }

        /// <summary>
        /// Rotates the ink clockwise by degrees about the given centre and scores it, first
        /// requiring the MICR-like band with its bonus, then without the band. Returns negative
        /// infinity when the rotated box is not check-shaped in either test.
        /// </summary>
        private static double RankUpright(System.Drawing.PointF[] ink, double degrees, double centerX, double centerY)
        {
            var rotated = System.Math.Abs(degrees) < 0.01
                ? ink
                : RotatePoints(ink, degrees, centerX, centerY);
            double score;
            if (TryScoreUpright(rotated, out score, requireMicrLine: true)) return score + 5000;
            if (TryScoreUpright(rotated, out score, requireMicrLine: false)) return score;
            return double.NegativeInfinity;
        }

        /// <summary>
        /// Tests a sideways check by remapping each point so that its Y becomes the new X. cw maps
        /// (X, Y) to (Y, X); ccw also mirrors X within [minX, minX + width] before it becomes the
        /// new Y. The swapped bounds are passed so the same box applies. Returns 270 when cw shows
        /// the MICR-like band on top, otherwise 90 when ccw does, otherwise 0; cw is checked first.
        /// </summary>
        private static int MicrSideQuarterTurn(System.Drawing.PointF[] ink, double minX, double minY, double width, double height)
        {
            var cw = new System.Drawing.PointF[ink.Length];
            var ccw = new System.Drawing.PointF[ink.Length];
            double rightMax = minX + width;
            for (int i = 0; i < ink.Length; i++)
            {
                float nx = ink[i].Y;
                cw[i] = new System.Drawing.PointF(nx, ink[i].X);
                ccw[i] = new System.Drawing.PointF(nx, (float)(rightMax - (ink[i].X - minX)));
            }
            if (MicrIsOnTop(cw, minY, minX, height, width)) return 270;
            if (MicrIsOnTop(ccw, minY, minX, height, width)) return 90;
            return 0;
        }

        /// <summary>
        /// Compares the busiest row in the top 24 percent with the busiest in the bottom 24
        /// percent. A row counts as MICR-like with at least 8 run starts spread over all three
        /// thirds. Top wins outright if only it qualifies, and needs more than 25 percent more runs
        /// if both do: 10 against 8 gives false, 11 against 8 gives true.
        /// </summary>
        private static bool MicrIsOnTop(System.Drawing.PointF[] ink, double minX, double minY, double width, double height)
        {
            int top;
            bool topSpread;
            BusiestEdgeRow(ink, minX, minY, width, height, 0.0, 0.24, out top, out topSpread);
            int bottom;
            bool bottomSpread;
            BusiestEdgeRow(ink, minX, minY, width, height, 0.76, 1.0, out bottom, out bottomSpread);
            bool topIsMicr = topSpread && top >= 8;
            bool bottomIsMicr = bottomSpread && bottom >= 8;
            if (!topIsMicr) return false;
            if (!bottomIsMicr) return true;
            return top > bottom * 1.25;
        }

        /// <summary>
        /// Straightens a near-vertical frame, then requires the straightened ink to be at least
        /// 1.25 times taller than wide before testing which quarter turn puts the MICR-like band on
        /// top; otherwise returns 0.
        /// </summary>
        private static int SideMicrTurn(System.Drawing.Bitmap source, System.Drawing.PointF[] ink)
        {
            System.Drawing.PointF[] scored;
            if (!TryStraightenSideways(source, ink, out scored)) return 0;
            double minX;
            double minY;
            double maxX;
            double maxY;
            if (!TryInkBounds(scored, out minX, out minY, out maxX, out maxY)) return 0;
            double width = maxX - minX;
            double height = maxY - minY;
            if (height < 24 || height < width * 1.25) return 0;
            return MicrSideQuarterTurn(scored, minX, minY, width, height);
        }

        /// <summary>
        /// For a landscape check: after a small level, is the MICR-like row on the top edge?
        /// </summary>
        private static bool LandscapeMicrHalfTurn(System.Drawing.PointF[] ink)
        {
            if (ink == null || ink.Length < 80) return false;
            // No score margin is required here, so any angle that scores strictly better than zero
            // tilt is used to level before the band test.
            double tilt = SmallLevelDegrees(ink, requireMargin: false);
            System.Drawing.PointF[] scored = ink;
            if (System.Math.Abs(tilt) >= MinimumFineDegrees)
            {
                double cx = 0;
                double cy = 0;
                foreach (var point in ink)
                {
                    cx += point.X;
                    cy += point.Y;
                }
                // The rotation pivots on the ink centroid.
                scored = RotatePoints(ink, tilt, cx / ink.Length, cy / ink.Length);
            }
            double minX;
            double minY;
            double maxX;
            double maxY;
            if (!TryInkBounds(scored, out minX, out minY, out maxX, out maxY)) return false;
            double width = maxX - minX;
            double height = maxY - minY;
            // After levelling, the ink box must still be at least 1.25 times wider than tall.
            if (width < 24 || height < 24 || width < height * 1.25) return false;
            return MicrIsOnTop(scored, minX, minY, width, height);
        }

        /// <summary>
        /// Small leveling angle (under 15.5 degrees) by projection sharpness; with requireMargin it must
        /// clearly beat no tilt.
        /// </summary>
        private static double SmallLevelDegrees(System.Drawing.PointF[] ink, bool requireMargin)
        {
            if (ink == null || ink.Length < 80) return 0;
            double centerX = 0;
            double centerY = 0;
            foreach (var point in ink)
            {
                centerX += point.X;
                centerY += point.Y;
            }
            centerX /= ink.Length;
            centerY /= ink.Length;
            var relative = new System.Drawing.PointF[ink.Length];
            // limit is the largest |dx|+|dy|. That bounds |x sin + y cos| at any angle, so every
            // projection falls inside ProjectionScore's bins unless its 8000-bin cap applies.
            double limit = 1;
            for (int i = 0; i < ink.Length; i++)
            {
                float dx = (float)(ink[i].X - centerX);
                float dy = (float)(ink[i].Y - centerY);
                relative[i] = new System.Drawing.PointF(dx, dy);
                double reach = System.Math.Abs(dx) + System.Math.Abs(dy);
                if (reach > limit) limit = reach;
            }
            double baseline = ProjectionScore(relative, 0, limit);
            double bestDegrees = 0;
            double bestScore = baseline;
            // Coarse pass over -16 to 16 degrees in half-degree steps, 65 angles. Ties favour the
            // smaller magnitude, so 0 holds unless another angle scores strictly higher.
            for (int whole = -32; whole <= 32; whole++)
            {
                double degrees = whole * 0.5;
                double score = whole == 0 ? baseline : ProjectionScore(relative, degrees, limit);
                if (score > bestScore || (score == bestScore && System.Math.Abs(degrees) < System.Math.Abs(bestDegrees)))
                {
                    bestScore = score;
                    bestDegrees = degrees;
                }
            }
            // A coarse best of 15.5 degrees or more counts as no level.
            if (System.Math.Abs(bestDegrees) >= 15.5) return 0;
            double refined = bestDegrees;
            double refinedScore = bestScore;
            // Fine pass in 0.2-degree steps within 1 degree either side of the coarse best,
            // skipping angles beyond 16.
            for (int step = -5; step <= 5; step++)
            {
                double degrees = bestDegrees + step * 0.2;
                if (System.Math.Abs(degrees) > 16) continue;
                double score = ProjectionScore(relative, degrees, limit);
                if (score > refinedScore || (score == refinedScore && System.Math.Abs(degrees) < System.Math.Abs(refined)))
                {
                    refinedScore = score;
                    refined = degrees;
                }
            }
            if (System.Math.Abs(refined) >= 15.5 || System.Math.Abs(refined) < MinimumFineDegrees) return 0;
            // Example with the margin: a baseline of 1000 needs a refined score of at least 1800.
            if (requireMargin && (baseline <= 0 || refinedScore < baseline * FineScoreMargin)) return 0;
            return refined;
        }

        /// <summary>
        /// Row with the most ink runs within the given band, and whether those runs spread across
        /// all three thirds of the row.
        /// </summary>
        private static void BusiestEdgeRow(
            System.Drawing.PointF[] points,
            double minX,
            double minY,
            double width,
            double height,
            double topFraction,
            double bottomFraction,
            out int runs,
            out bool spread)
        {
            runs = 0;
            spread = false;
            if (points == null || width < 1 || height < 1) return;
            const int columns = 96;
            const int rows = 72;
            // The 96x72 grid spans the supplied box. Points on its right or bottom edge map to
            // index 96 or 72 and are dropped, like points outside the box.
            var grid = new bool[columns * rows];
            foreach (var point in points)
            {
                int column = (int)(((point.X - minX) / width) * columns);
                int row = (int)(((point.Y - minY) / height) * rows);
                if ((uint)column < columns && (uint)row < rows) grid[row * columns + column] = true;
            }
            // The 0.0 to 0.24 band covers rows 0 to 16, and 0.76 to 1.0 covers rows 54 to 71. An
            // empty band is widened to one row.
            int firstRow = (int)(rows * topFraction);
            int lastRow = (int)(rows * bottomFraction);
            if (firstRow < 0) firstRow = 0;
            if (lastRow > rows) lastRow = rows;
            if (lastRow <= firstRow) lastRow = System.Math.Min(rows, firstRow + 1);
            int best = 0;
            bool bestSpread = false;
            for (int row = firstRow; row < lastRow; row++)
            {
                int rowRuns;
                bool rowSpread;
                CountRowRuns(grid, row, columns, out rowRuns, out rowSpread);
                // Strict greater-than keeps the earliest row on ties, and spread is taken from
                // that row only.
                if (rowRuns > best)
                {
                    best = rowRuns;
                    bestSpread = rowSpread;
                }
            }
            runs = best;
            spread = bestSpread;
        }

        /// <summary>
        /// Counts runs of filled cells in one grid row and buckets each run by the third holding
        /// its first cell: columns 0 to 31, 32 to 63 and 64 to 95 for 96 columns. spread needs at
        /// least two run starts in every third, so scattered marks across the full width qualify
        /// while one long bar does not.
        /// </summary>
        private static void CountRowRuns(bool[] grid, int row, int columns, out int runs, out bool spread)
        {
            int left = 0;
            int middle = 0;
            int right = 0;
            runs = 0;
            bool previous = false;
            int rowStart = row * columns;
            int leftEnd = columns / 3;
            int middleEnd = columns * 2 / 3;
            for (int column = 0; column < columns; column++)
            {
                bool current = grid[rowStart + column];
                if (current && !previous)
                {
                    runs++;
                    if (column < leftEnd) left++;
                    else if (column < middleEnd) middle++;
                    else right++;
                }
                previous = current;
            }
            spread = left >= 2 && middle >= 2 && right >= 2;
        }

        /// <summary>
        /// Folds an angle into (-90, 90], treating directions 180 degrees apart as the same line:
        /// 135 becomes -45, and -90 becomes 90.
        /// </summary>
        private static double NormalizeLongSide(double degrees)
        {
            double value = degrees % 180;
            if (value > 90) value -= 180;
            if (value <= -90) value += 180;
            return value;
        }

        /// <summary>
        /// Splits an angle into the nearest of 0, 90, 180 and 270 plus a remainder in (-180, 180].
        /// A miss within 0.01 of the best is a tie and goes to the smaller cardinal. So 45 becomes
        /// cardinal 0 with fine 45, and -100 becomes 270 with fine -10.
        /// </summary>
        private static void SplitQuarterTurn(double total, out int cardinal, out double fine)
        {
            double normalized = NormalizeDegrees(total);
            int[] options = { 0, 90, 180, 270 };
            cardinal = 0;
            double best = double.MaxValue;
            foreach (int option in options)
            {
                double miss = System.Math.Abs(NormalizeDegrees(normalized - option));
                if (miss < best - 0.01 || (System.Math.Abs(miss - best) <= 0.01 && option < cardinal))
                {
                    best = miss;
                    cardinal = option;
                }
            }
            fine = NormalizeDegrees(normalized - cardinal);
        }

        /// <summary>
        /// Keeps only points in grid cells holding at least a twentieth of the busiest cell's count
        /// (at least 2); returns all points when fewer than 40 would remain.
        /// </summary>
        private static System.Drawing.PointF[] DenseInk(System.Drawing.PointF[] points)
        {
            if (points == null || points.Length < 80) return points ?? System.Array.Empty<System.Drawing.PointF>();
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            foreach (var point in points)
            {
                if (point.X < minX) minX = point.X;
                if (point.Y < minY) minY = point.Y;
                if (point.X > maxX) maxX = point.X;
                if (point.Y > maxY) maxY = point.Y;
            }
            double width = System.Math.Max(1, maxX - minX);
            double height = System.Math.Max(1, maxY - minY);
            const int resolution = 48;
            var bucket = new int[resolution * resolution];
            foreach (var point in points)
            {
                // Scaling by resolution - 1 maps the largest coordinate into cell 47.
                int column = (int)(((point.X - minX) / width) * (resolution - 1));
                int row = (int)(((point.Y - minY) / height) * (resolution - 1));
                if (column < 0) column = 0;
                if (row < 0) row = 0;
                if (column >= resolution) column = resolution - 1;
                if (row >= resolution) row = resolution - 1;
                bucket[row * resolution + column]++;
            }
            int hottest = 0;
            foreach (int count in bucket)
            {
                if (count > hottest) hottest = count;
            }
            // Example: a busiest cell of 300 points keeps only cells holding at least 15. When the
            // busiest cell holds under 40, the floor of 2 applies.
            int minimum = System.Math.Max(2, hottest / 20);
            var keep = new System.Collections.Generic.List<System.Drawing.PointF>(points.Length);
            foreach (var point in points)
            {
                // Cell indices are recomputed exactly as in the counting pass, so each point is
                // judged by its own cell's count.
                int column = (int)(((point.X - minX) / width) * (resolution - 1));
                int row = (int)(((point.Y - minY) / height) * (resolution - 1));
                if (column < 0) column = 0;
                if (row < 0) row = 0;
                if (column >= resolution) column = resolution - 1;
                if (row >= resolution) row = resolution - 1;
                if (bucket[row * resolution + column] >= minimum) keep.Add(point);
            }
            if (keep.Count < 40) return points;
            return keep.ToArray();
        }

        /// <summary>
        /// Monotone-chain hull. It sorts by X then Y, builds lower and upper chains, and pops
        /// points that make no strict turn, so collinear points are left out. Two or fewer unique
        /// points are returned as they are.
        /// </summary>
        private static System.Drawing.PointF[] ConvexHull(System.Drawing.PointF[] points)
        {
            if (points == null || points.Length == 0) return System.Array.Empty<System.Drawing.PointF>();
            var sorted = (System.Drawing.PointF[])points.Clone();
            System.Array.Sort(sorted, ComparePoints);
            var unique = new System.Collections.Generic.List<System.Drawing.PointF>(sorted.Length);
            foreach (var point in sorted)
            {
                if (unique.Count == 0) unique.Add(point);
                else
                {
                    var last = unique[unique.Count - 1];
                    // Near-duplicates are compared only with the last kept point in sort order. A
                    // point is kept when it differs by at least half a pixel in X or Y.
                    if (System.Math.Abs(last.X - point.X) >= 0.5 || System.Math.Abs(last.Y - point.Y) >= 0.5) unique.Add(point);
                }
            }
            if (unique.Count <= 2) return unique.ToArray();
            var lower = new System.Collections.Generic.List<System.Drawing.PointF>();
            foreach (var point in unique)
            {
                while (lower.Count >= 2 && Cross(lower[lower.Count - 2], lower[lower.Count - 1], point) <= 0) lower.RemoveAt(lower.Count - 1);
                lower.Add(point);
            }
            var upper = new System.Collections.Generic.List<System.Drawing.PointF>();
            for (int index = unique.Count - 1; index >= 0; index--)
            {
                var point = unique[index];
                while (upper.Count >= 2 && Cross(upper[upper.Count - 2], upper[upper.Count - 1], point) <= 0) upper.RemoveAt(upper.Count - 1);
                upper.Add(point);
            }
            // Each chain ends on the other chain's first point, so both ends are removed before
            // joining to avoid repeats.
            lower.RemoveAt(lower.Count - 1);
            upper.RemoveAt(upper.Count - 1);
            lower.AddRange(upper);
            return lower.ToArray();
        }

        private static int ComparePoints(System.Drawing.PointF left, System.Drawing.PointF right)
        {
            int byX = left.X.CompareTo(right.X);
            return byX != 0 ? byX : left.Y.CompareTo(right.Y);
        }

        /// <summary>
        /// Z-component of the cross product of origin-to-a and origin-to-b. Its sign gives the turn
        /// direction, and it is zero for collinear points.
        /// </summary>
        private static double Cross(System.Drawing.PointF origin, System.Drawing.PointF a, System.Drawing.PointF b)
        {
            return (a.X - origin.X) * (b.Y - origin.Y) - (a.Y - origin.Y) * (b.X - origin.X);
        }

        /// <summary>
        /// Finds the clockwise rotation, from -89 to 89 degrees, under which the ink's projection
        /// onto the vertical axis peaks most sharply, meaning text lines run horizontally. Unlike
        /// MeasureFine and SmallLevelDegrees, there is no margin over the unrotated score, so the
        /// best angle is returned whenever there are at least 40 points. Fewer points yield 0.
        /// </summary>
        private static double MeasureLineAngle(System.Drawing.PointF[] points)
        {
            if (points == null || points.Length < 40) return 0;
            double centroidX = 0;
            double centroidY = 0;
            foreach (var point in points)
            {
                centroidX += point.X;
                centroidY += point.Y;
            }
            centroidX /= points.Length;
            centroidY /= points.Length;
            var relative = new System.Drawing.PointF[points.Length];
            double limit = 1;
            for (int i = 0; i < points.Length; i++)
            {
                float x = (float)(points[i].X - centroidX);
                float y = (float)(points[i].Y - centroidY);
                relative[i] = new System.Drawing.PointF(x, y);
                double reach = System.Math.Abs(x) + System.Math.Abs(y);
                if (reach > limit) limit = reach;
            }
            // Score -89..89 degrees; ties prefer the smaller angle.
            double coarse = 0;
            double bestScore = double.NegativeInfinity;
            for (int degree = -89; degree <= 89; degree++)
            {
                double score = ProjectionScore(relative, degree, limit);
                if (score > bestScore || (score == bestScore && System.Math.Abs(degree) < System.Math.Abs(coarse)))
                {
                    bestScore = score;
                    coarse = degree;
                }
            }
            double refined = coarse;
            double refinedScore = bestScore;
            // Refines in 0.2-degree steps within 1 degree either side of the coarse winner,
            // staying within ±89.
            for (int step = -5; step <= 5; step++)
            {
                double degrees = coarse + step * 0.2;
                if (degrees < -89 || degrees > 89) continue;
                double score = ProjectionScore(relative, degrees, limit);
                if (score > refinedScore || (score == refinedScore && System.Math.Abs(degrees) < System.Math.Abs(refined)))
                {
                    refinedScore = score;
                    refined = degrees;
                }
            }
            return refined;
        }

        /// <summary>
        /// Counts text rows that begin in the left part of the ink. The trimmed ink box is cut into
        /// 48 horizontal bands, the leftmost X of each band is found, and bands starting at or
        /// before 45 percent of the width are counted. Empty bands keep MaxValue and never count.
        /// </summary>
        private static int LeftStartCount(System.Drawing.PointF[] points)
        {
            double minX;
            double minY;
            double maxX;
            double maxY;
            if (!TryInkBounds(points, out minX, out minY, out maxX, out maxY)) return 0;
            double width = maxX - minX;
            double height = maxY - minY;
            if (width < LevelEdgeDegrees || height < LevelEdgeDegrees) return 0;
            const int resolution = 48;
            var start = new double[resolution];
            for (int row = 0; row < resolution; row++) start[row] = double.MaxValue;
            foreach (var point in points)
            {
                // Scaling by 47 puts the top edge in band 0 and the bottom edge in band 47. Points
                // outside the trimmed box are clamped into the end bands.
                int row = (int)(((point.Y - minY) / height) * 47.0);
                if (row < 0) row = 0;
                if (row >= resolution) row = resolution - 1;
                if (point.X < start[row]) start[row] = point.X;
            }
            double startLine = minX + width * 0.45;
            int bracketSide = 0;
            foreach (var x in start)
            {
                if (x <= startLine) bracketSide++;
            }
            return bracketSide;
        }

        /// <summary>
        /// Orientation search for the fallback path. For each quarter turn about the given centre,
        /// it rotates the ink, levels it with MeasureFine, and scores it with the MICR-like band
        /// required. The best score wins, with ties going to the smaller fine angle. Declines when
        /// nothing scores, when the scan already scores as upright and a turned winner does not
        /// beat it by 15 percent, or when the winner is unturned with under 0.5 degrees of fine
        /// tilt.
        /// </summary>
        private static bool TryPickUpright(
            System.Drawing.PointF[] ink,
            double centerX,
            double centerY,
            out int cardinal,
            out double fine)
        {
            cardinal = 0;
            fine = 0;
            double uprightScore;
            bool upright = TryScoreUpright(ink, out uprightScore, requireMicrLine: true);
            double best = double.NegativeInfinity;
            int bestCardinal = 0;
            double bestFine = 0;
            int[] cardinals = { 0, 90, 180, 270 };
            foreach (int option in cardinals)
            {
                var clockwise = option == 0
                    ? ink
                    : RotatePoints(ink, option, centerX, centerY);
                double measuredFine = MeasureFine(clockwise);
                var fixedLines = System.Math.Abs(measuredFine) < 0.01
                    ? clockwise
                    : RotatePoints(clockwise, measuredFine, centerX, centerY);
                double score;
                if (TryScoreUpright(fixedLines, out score, requireMicrLine: true)
                    && (score > best || (score == best && System.Math.Abs(measuredFine) < System.Math.Abs(bestFine))))
                {
                    best = score;
                    bestCardinal = option;
                    bestFine = measuredFine;
                }
            }
            if (double.IsNegativeInfinity(best)) return false;
            // Example: if the scan as sampled scores 5200, a 180 winner needs at least 5980.
            if (upright && bestCardinal != 0 && best < uprightScore * CardinalWinMargin) return false;
            if (bestCardinal == 0 && System.Math.Abs(bestFine) < MinimumFineDegrees) return false;
            cardinal = bestCardinal;
            fine = bestFine;
            return true;
        }

        /// <summary>
        /// Scores how closely the ink box resembles an upright check. The box must be at least
        /// 40x24 with an aspect between 1.65 and 3.15, and ink is marked on a 160x80 grid. The
        /// score adds aspect closeness, the difference in run rates between two bands, and
        /// amount-box occupancy.
        /// </summary>
        private static bool TryScoreUpright(
            System.Drawing.PointF[] points,
            out double score,
            bool requireMicrLine = true)
        {
            score = double.NegativeInfinity;
            double minX;
            double minY;
            double maxX;
            double maxY;
            if (!TryInkBounds(points, out minX, out minY, out maxX, out maxY)) return false;
            double width = maxX - minX;
            double height = maxY - minY;
            if (width < 40 || height < 24) return false;
            double aspect = width / height;
            if (aspect < MinimumAspect || aspect > MaximumAspect) return false;
            const int columns = 160;
            const int rows = 80;
            var grid = new bool[columns * rows];
            foreach (var point in points)
            {
                int column = (int)(((point.X - minX) / width) * columns);
                int row = (int)(((point.Y - minY) / height) * rows);
                if ((uint)column < columns && (uint)row < rows) grid[row * columns + column] = true;
            }
            int topRuns;
            double topRPR;
            CountRuns(grid, columns, rows, 0.8, 0.96, out topRuns, out topRPR);
            int bottomRuns;
            double bottomRPR;
            CountRuns(grid, columns, rows, 0.04, 0.20, out bottomRuns, out bottomRPR);
            // Rows grow downward, so the band passed as 0.8 to 0.96 (rows 64 to 75) lies in the
            // lower part of the box, and 0.04 to 0.20 (rows 3 to 15) lies near the top. The MICR
            // test needs at least 8 run starts per row in the lower band and more than 1.25 times
            // the upper band's total runs.
            bool microLineAtBottom = topRPR >= 8.0 && topRuns > bottomRuns * 1.25;
            if (requireMicrLine && !microLineAtBottom) return false;
            // The amount box occupies the right side and upper band.
            double amountOccupancy = Occupancy(grid, columns, rows, 0.62, 0.98, 0.24, 0.54);
            // Example: aspect 2.45 gives proportion 0.8. With run rates of 12 and 3 and occupancy
            // 0.25, the score is 80 + 45 + 10 = 135.
            double proportion = 1 - System.Math.Abs(aspect - IdealAspect) / 1.5;
            if (proportion < 0) proportion = 0;
            score = proportion * 100
                + (topRPR - bottomRPR) * 5
                + amountOccupancy * 40;
            return true;
        }

        /// <summary>
        /// Fine leveling angle by projection sharpness within the fine search range; zero unless it
        /// clearly beats no tilt.
        /// </summary>
        private static double MeasureFine(System.Drawing.PointF[] points)
        {
            if (points == null || points.Length < 80) return 0;
            double centerX = 0;
            double centerY = 0;
            foreach (var point in points)
            {
                centerX += point.X;
                centerY += point.Y;
            }
            centerX /= points.Length;
            centerY /= points.Length;
            var relative = new System.Drawing.PointF[points.Length];
            double limit = 1;
            for (int i = 0; i < points.Length; i++)
            {
                float dx = (float)(points[i].X - centerX);
                float dy = (float)(points[i].Y - centerY);
                relative[i] = new System.Drawing.PointF(dx, dy);
                double reach = System.Math.Abs(dx) + System.Math.Abs(dy);
                if (reach > limit) limit = reach;
            }
            double baseline = ProjectionScore(relative, 0, limit);
            // When the unrotated projection scores nothing (fewer than 40 points landed in bins),
            // no fine angle is sought.
            if (baseline <= 0) return 0;
            const double ceiling = 46.4;
            // The coarse pass covers -47 to 47 degrees in half-degree steps, 94 each side.
            int steps = (int)System.Math.Round(FineSearchDegrees / 0.5);
            double bestDegrees = 0;
            double bestScore = baseline;
            for (int whole = -steps; whole <= steps; whole++)
            {
                double degrees = whole * 0.5;
                double score = whole == 0 ? baseline : ProjectionScore(relative, degrees, limit);
                if (score > bestScore || (score == bestScore && System.Math.Abs(degrees) < System.Math.Abs(bestDegrees)))
                {
                    bestScore = score;
                    bestDegrees = degrees;
                }
            }
            // Coarse winners at 46.4 degrees or more are discarded. The refine pass, ±0.6 in 0.1
            // steps, skips angles at or past that ceiling.
            if (System.Math.Abs(bestDegrees) >= ceiling) return 0;
            double refined = bestDegrees;
            double refinedScore = bestScore;
            for (int step = -6; step <= 6; step++)
            {
                double degrees = bestDegrees + step * 0.1;
                if (System.Math.Abs(degrees) >= ceiling) continue;
                double score = ProjectionScore(relative, degrees, limit);
                if (score > refinedScore || (score == refinedScore && System.Math.Abs(degrees) < System.Math.Abs(refined)))
                {
                    refinedScore = score;
                    refined = degrees;
                }
            }
            // Example: a baseline of 2000 requires at least 3600. A refined angle under 0.5 is
            // dropped as well.
            if (refinedScore < baseline * FineScoreMargin || System.Math.Abs(refined) < MinimumFineDegrees) return 0;
            return refined;
        }

        /// <summary>
        /// Rotates each centred point clockwise by degrees and histograms its new Y (x sin + y cos)
        /// into 2-pixel bins across [-limit, limit]. The sum of squared counts rises when ink
        /// gathers in few rows: 100 points in 10 bins of 10 score 1000, and in 2 bins of 50 score
        /// 5000. The bin count is ceil(limit) + 3, clamped to 8 through 8000. Points outside are
        /// skipped, and fewer than 40 landing gives 0.
        /// </summary>
        private static double ProjectionScore(System.Drawing.PointF[] relative, double degrees, double limit)
        {
            double radians = degrees * System.Math.PI / 180.0;
            double cos = System.Math.Cos(radians);
            double sin = System.Math.Sin(radians);
            const double binWidth = 2.0;
            int bins = (int)System.Math.Ceiling(2.0 * limit / binWidth) + 3;
            if (bins < 8) bins = 8;
            if (bins > 8000) bins = 8000;
            var counts = new int[bins];
            int total = 0;
            foreach (var point in relative)
            {
                double projected = point.X * sin + point.Y * cos;
                int bin = (int)System.Math.Floor((projected + limit) / binWidth);
                if ((uint)bin < (uint)bins)
                {
                    counts[bin]++;
                    total++;
                }
            }
            if (total < 40) return 0;
            double score = 0;
            for (int i = 0; i < bins; i++)
            {
                double count = counts[i];
                score += count * count;
            }
            return score;
        }

        /// <summary>
        /// Totals run starts over the rows of a band and averages them per row; a run starts at a
        /// filled cell after an empty one or at the row start. Band limits come from truncating the
        /// fractions. An empty band widens to one row, so the average never divides by zero.
        /// </summary>
        private static void CountRuns(bool[] grid, int columns, int rows, double topFraction, double bottomFraction, out int runs, out double runsPerRow)
        {
            int firstRow = (int)(rows * topFraction);
            int lastRow = (int)(rows * bottomFraction);
            if (firstRow < 0) firstRow = 0;
            if (lastRow > rows) lastRow = rows;
            if (lastRow <= firstRow) lastRow = System.Math.Min(rows, firstRow + 1);
            runs = 0;
            for (int row = firstRow; row < lastRow; row++)
            {
                bool previous = false;
                int rowStart = row * columns;
                for (int column = 0; column < columns; column++)
                {
                    bool current = grid[rowStart + column];
                    if (current && !previous) runs++;
                    previous = current;
                }
            }
            runsPerRow = (double)runs / (lastRow - firstRow);
        }

        /// <summary>
        /// Fraction of filled grid cells in the window given by column and row fractions. In
        /// TryScoreUpright the window 0.62 to 0.98 by 0.24 to 0.54 covers columns 99 to 155 and
        /// rows 19 to 42 of the 160x80 grid.
        /// </summary>
        private static double Occupancy(bool[] grid, int columns, int rows, double leftFraction, double rightFraction, double topFraction, double bottomFraction)
        {
            int firstColumn = (int)(columns * leftFraction);
            int lastColumn = (int)(columns * rightFraction);
            int firstRow = (int)(rows * topFraction);
            int lastRow = (int)(rows * bottomFraction);
            if (firstColumn < 0) firstColumn = 0;
            if (firstRow < 0) firstRow = 0;
            if (lastColumn > columns) lastColumn = columns;
            if (lastRow > rows) lastRow = rows;
            if (lastColumn <= firstColumn || lastRow <= firstRow) return 0;
            int ink = 0;
            int total = 0;
            for (int row = firstRow; row < lastRow; row++)
            {
                int rowStart = row * columns;
                for (int column = firstColumn; column < lastColumn; column++)
                {
                    total++;
                    if (grid[rowStart + column]) ink++;
                }
            }
            if (total == 0) return 0;
            return (double)ink / total;
        }

        /// <summary>
        /// Bounding box of the ink after peeling sparse edge columns and rows. It needs at least 40
        /// points and a raw box of at least 40x24. Points are counted into 200 column and 200 row
        /// bins, and each side moves inward until it reaches a qualifying bin. The result snaps to
        /// bin edges and must still be at least 40x24.
        /// </summary>
        private static bool TryInkBounds(System.Drawing.PointF[] points, out double minX, out double minY, out double maxX, out double maxY)
        {
            minX = 0; minY = 0; maxX = 0; maxY = 0;
            if (points == null || points.Length < 40) return false;
            double minValueX = double.MaxValue;
            double minValueY = double.MaxValue;
            double maxValueX = double.MinValue;
            double maxValueY = double.MinValue;
            foreach (var point in points)
            {
                if (point.X < minValueX) minValueX = point.X;
                if (point.Y < minValueY) minValueY = point.Y;
                if (point.X > maxValueX) maxValueX = point.X;
                if (point.Y > maxValueY) maxValueY = point.Y;
            }
            double width = maxValueX - minValueX;
            double height = maxValueY - minValueY;
            if (width < 40 || height < 24) return false;
            // Trim sparse edge columns and rows (under a 25th of the busiest, at least 3 points).
            const int resolution = 200;
            var columnCounts = new int[resolution];
            var rowCounts = new int[resolution];
            foreach (var point in points)
            {
                int bin = (int)(((point.X - minValueX) / width) * resolution);
                int row = (int)(((point.Y - minValueY) / height) * resolution);
                if (bin < 0) bin = 0;
                if (row < 0) row = 0;
                if (bin >= resolution) bin = resolution - 1;
                if (row >= resolution) row = resolution - 1;
                columnCounts[bin]++;
                rowCounts[row]++;
            }
            int hottestColumn = 0;
            int hottestRow = 0;
            foreach (int count in columnCounts) if (count > hottestColumn) hottestColumn = count;
            foreach (int count in rowCounts) if (count > hottestRow) hottestRow = count;
            // Example: a busiest column of 500 points sets the threshold at 20.
            int minimumColumn = System.Math.Max(3, hottestColumn / 25);
            int minimumRow = System.Math.Max(3, hottestRow / 25);
            int left = 0;
            int right = resolution - 1;
            int top = 0;
            int bottom = resolution - 1;
            while (left < right && columnCounts[left] < minimumColumn) left++;
            while (right > left && columnCounts[right] < minimumColumn) right--;
            while (top < bottom && rowCounts[top] < minimumRow) top++;
            while (bottom > top && rowCounts[bottom] < minimumRow) bottom--;
            // Bin indices convert back to coordinates at bin edges; the right and bottom limits
            // include their whole bin.
            minX = minValueX + width * left / resolution;
            maxX = minValueX + width * (right + 1) / resolution;
            minY = minValueY + height * top / resolution;
            maxY = minValueY + height * (bottom + 1) / resolution;
            return maxX - minX >= 40 && maxY - minY >= 24;
        }

        /// <summary>
        /// Samples the locked 32bpp ARGB pixels on a grid whose step scales with the longer side; a
        /// 2400-pixel side uses step 5, giving 480 samples. It returns the original-pixel
        /// coordinates of samples darker than InkLimit's threshold. Intensity weights red, green
        /// and blue by 299, 587 and 114 per thousand. This format stores bytes as blue, green, red,
        /// alpha, hence offsets 2, 1 and 0. A non-positive stride yields no points.
        /// </summary>
        private static System.Drawing.PointF[] CollectInk(System.Drawing.Bitmap argb)
        {
            int width = argb.Width;
            int height = argb.Height;
            int step = System.Math.Max(1, System.Math.Max(width, height) / 480);
            var area = new System.Drawing.Rectangle(0, 0, width, height);
            var data = argb.LockBits(area, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                int stride = data.Stride;
                if (stride <= 0) return System.Array.Empty<System.Drawing.PointF>();
                int total = stride * height;
                var buffer = new byte[total];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, total);
                int limit = InkLimit(buffer, stride, width, height, step);
                var points = new System.Collections.Generic.List<System.Drawing.PointF>();
                for (int y = 0; y < height; y += step)
                {
                    int rowStart = y * stride;
                    for (int x = 0; x < width; x += step)
                    {
                        int offset = rowStart + x * 4;
                        // Stops a row early if the offset would run past the copied buffer.
                        if (offset + 2 >= buffer.Length) break;
                        int intensity = (buffer[offset + 2] * 299 + buffer[offset + 1] * 587 + buffer[offset] * 114) / 1000;
                        if (intensity < limit) points.Add(new System.Drawing.PointF(x, y));
                    }
                }
                return points.ToArray();
            }
            finally
            {
                // UnlockBits runs in finally, so the bits are released even on the early empty
                // return.
                argb.UnlockBits(data);
            }
        }

        /// <summary>
        /// Picks the darkness threshold from the same sampling grid: the median intensity minus 32,
        /// clamped to 80 through 200. Example: a median of 230 gives 198, and a median of 100 gives
        /// 68, raised to 80. With fewer than 20 samples it returns 180.
        /// </summary>
        private static int InkLimit(byte[] buffer, int stride, int width, int height, int step)
        {
            var histogram = new int[256];
            int samples = 0;
            for (int y = 0; y < height; y += step)
            {
                int rowStart = y * stride;
                for (int x = 0; x < width; x += step)
                {
                    int offset = rowStart + x * 4;
                    if (offset + 2 >= buffer.Length) break;
                    int value = (buffer[offset + 2] * 299 + buffer[offset + 1] * 587 + buffer[offset] * 114) / 1000;
                    histogram[value]++;
                    samples++;
                }
            }
            if (samples < 20) return 180;
            int target = System.Math.Max(1, samples / 2);
            int peak = 255;
            int count = 0;
            for (int value = 0; value < histogram.Length; value++)
            {
                count += histogram[value];
                if (count >= target)
                {
                    peak = value;
                    break;
                }
            }
            int limit = peak - 32;
            if (limit < 80) limit = 80;
            if (limit > 200) limit = 200;
            return limit;
        }

        /// <summary>
        /// Returns a new array of points rotated by degrees about the centre. With Y growing
        /// downward, positive degrees turn clockwise on screen, matching Graphics.RotateTransform
        /// in RotateClockwise.
        /// </summary>
        private static System.Drawing.PointF[] RotatePoints(System.Drawing.PointF[] points, double degrees, double centerX, double centerY)
        {
            double radians = degrees * System.Math.PI / 180.0;
            double cos = System.Math.Cos(radians);
            double sin = System.Math.Sin(radians);
            var rotated = new System.Drawing.PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                double dx = points[i].X - centerX;
                double dy = points[i].Y - centerY;
                rotated[i] = new System.Drawing.PointF(
                    (float)(centerX + dx * cos - dy * sin),
                    (float)(centerY + dx * sin + dy * cos));
            }
            return rotated;
        }

        /// <summary>
        /// Supplies a 32bpp ARGB bitmap for LockBits. When the source already has that format, it
        /// is lent through argb and null is returned, so the caller's using disposes nothing.
        /// Otherwise a drawn copy is both assigned to argb and returned for the caller to dispose.
        /// </summary>
        private static System.Drawing.Bitmap BorrowArgb(System.Drawing.Bitmap source, out System.Drawing.Bitmap argb)
        {
            if (source.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                argb = source;
                return null;
            }
            var copy = new System.Drawing.Bitmap(source.Width, source.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = System.Drawing.Graphics.FromImage(copy))
            {
                graphics.DrawImage(source, 0, 0, source.Width, source.Height);
                argb = copy;
                return copy;
            }
        }
    }
}
