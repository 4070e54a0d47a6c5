namespace PrineZo.Camera
{
    /// <summary>
    /// Where a group photo's crop sits.
    ///
    /// The crop starts from the union of the members' faces, with room of one average face
    /// width on each side, 0.7 face heights above and 1.8 face heights below. It is then
    /// grown to the group's aspect: sideways about its centre, or downwards with a quarter
    /// of the extra height above and three quarters below.
    ///
    /// It is a pure calculation with no Windows or camera dependency.
    /// </summary>
    public static class GroupLayout
    {
        /// <summary>
        /// How small a face may be, against the biggest one in the picture, and still be
        /// counted as a member of the group.
        /// </summary>
        public const double MemberMinShare = 0.45;

        /// <summary>
        /// How confident a detection must be to be counted as a member at all.
        /// </summary>
        public const double MemberMinScore = 0.6;

        /// <summary>Room beside the outer members, in average face widths.</summary>
        public const double SideRoom = 1.0;

        /// <summary>Room above the union, in average face heights.</summary>
        public const double TopRoom = 0.70;

        /// <summary>Room below the union, in average face heights.</summary>
        public const double BottomRoom = 1.80;

        /// <summary>
        /// The aspect for a group of three or fewer: landscape 4:3.
        /// </summary>
        public const double SmallGroupAspect = 4.0 / 3.0;

        /// <summary>
        /// The aspect for a group of four or more: landscape 3:2.
        /// </summary>
        public const double LargeGroupAspect = 1.5;

        /// <summary>
        /// The faces that belong in the group photo, left to right: those detected with
        /// enough confidence and not too small against the biggest face.
        /// </summary>
        public static IReadOnlyList<FaceBox> Members(IReadOnlyList<FaceBox> faces)
        {
            // Null or empty gives an empty list rather than throwing, unlike Union, so callers
            // must check for no members before cropping.
            if (faces is null || faces.Count == 0)
            {
                return Array.Empty<FaceBox>();
            }

            // The size cut is against the biggest face of all, including low-score ones; a big
            // low-score detection can still push real faces below 45%.
            double biggest = faces.Max(f => f.Height);
            return faces
                .Where(f => f.Score >= MemberMinScore && f.Height >= biggest * MemberMinShare)
                .OrderBy(f => f.CenterX)
                .ToList();
        }

        /// <summary>
        /// The smallest box containing every face.
        /// </summary>
        public static FaceBox Union(IReadOnlyList<FaceBox> faces)
        {
            if (faces is null || faces.Count == 0)
            {
                throw new ArgumentException("A group needs at least one face.", nameof(faces));
            }

            double left = faces.Min(f => f.X);
            double top = faces.Min(f => f.Y);
            double right = faces.Max(f => f.Right);
            double bottom = faces.Max(f => f.Bottom);
            // The union's score is the weakest member's score.
            return new FaceBox(left, top, right - left, bottom - top, faces.Min(f => f.Score));
        }

        /// <summary>
        /// The aspect for a group of this many: the small group's for three or fewer, the
        /// large group's for four or more.
        /// </summary>
        public static double AspectFor(int people) => people < 4 ? SmallGroupAspect : LargeGroupAspect;

        /// <summary>
        /// The crop this group should get, in continuous units.
        /// </summary>
        /// <param name="pictureAspect">The picture's width over its height.</param>
        public static (double X, double Y, double Width, double Height) WantedCrop(
            IReadOnlyList<FaceBox> members,
            double pictureAspect)
        {
            FaceBox union = Union(members);
            double faceWidth = members.Average(f => f.Width);
            double faceHeight = members.Average(f => f.Height);

            // First the side room and the top and bottom bands around the union.
            double left = union.X - SideRoom * faceWidth;
            double right = union.Right + SideRoom * faceWidth;
            double top = union.Y - TopRoom * faceHeight;
            double bottom = union.Bottom + BottomRoom * faceHeight;
            double cropWidth = right - left;
            double cropHeight = bottom - top;

            // Then the group's aspect, measured in picture proportions: a crop that is too
            // narrow grows sideways about its centre, one that is too wide grows in height,
            // a quarter of the extra above and the rest below.
            double groupAspect = AspectFor(members.Count);
            // Face boxes are in picture fractions, so the width is scaled by the picture's aspect
            // to compare real proportions; the 1e-6 floor guards a zero height.
            double naturalAspect = cropWidth * pictureAspect / Math.Max(1e-6, cropHeight);
            if (naturalAspect < groupAspect)
            {
                // Example: a 0.2 by 0.5 crop on a 16:9 picture has aspect 0.71; for 4:3 it grows
                // to 0.375 wide, 0.0875 added each side.
                double grownWidth = cropHeight * groupAspect / pictureAspect;
                left -= (grownWidth - cropWidth) / 2;
                cropWidth = grownWidth;
            }
            else
            {
                double grownHeight = cropWidth * pictureAspect / groupAspect;
                // Only a quarter of the extra height goes above, which keeps heads near the top
                // and shows more of the bodies below.
                top -= (grownHeight - cropHeight) * 0.25;
                cropHeight = grownHeight;
            }

            return (left, top, cropWidth, cropHeight);
        }

        /// <summary>
        /// The crop for this group in pixels, kept on the picture and never cutting a
        /// member off.
        /// </summary>
        public static PartRect Crop(IReadOnlyList<FaceBox> members, int width, int height)
        {
            (double wx, double wy, double ww, double wh) = WantedCrop(members, (double)width / height);
            double cropWidth = ww * width;
            double cropHeight = wh * height;
            double centerX = (wx + ww / 2) * width;
            double centerY = (wy + wh / 2) * height;

            // A crop wider or taller than the picture cannot be held by moving it. Shrink it
            // to the largest one the picture fits.
            double fit = Math.Min(1, Math.Min(width / cropWidth, height / cropHeight));
            if (fit < 1)
            {
                FaceBox everyone = Union(members);
                cropWidth *= fit;
                cropHeight *= fit;
                // After shrinking, the crop is re-centred on the faces rather than on the grown
                // crop, whose centre sat below them.
                centerX = everyone.CenterX * width;

                // Centre the shrunk crop a little below the faces, so there is room above
                // the heads and more below them.
                centerY = everyone.CenterY * height + cropHeight * 0.15;
            }

            // Never smaller than the faces themselves, with four per cent to spare.
            FaceBox faces = Union(members);
            double faceLeft = faces.X * width;
            double faceRight = faces.Right * width;
            double faceTop = faces.Y * height;
            double faceBottom = faces.Bottom * height;
            // This floor can undo the shrink; the clamp that follows then limits the result to the
            // picture.
            cropWidth = Math.Max(cropWidth, (faceRight - faceLeft) * 1.04);
            cropHeight = Math.Max(cropHeight, (faceBottom - faceTop) * 1.04);

            int outputWidth = Math.Clamp((int)Math.Round(cropWidth), 1, width);
            int outputHeight = Math.Clamp((int)Math.Round(cropHeight), 1, height);

            // Move the crop so every face is inside it, then keep it on the picture.
            double outputLeft = centerX - outputWidth / 2.0;
            double outputTop = centerY - outputHeight / 2.0;
            // Keeps the crop's left edge about 2% of the spare width to the left of the leftmost
            // face.
            outputLeft = Math.Min(outputLeft, faceLeft - (outputWidth - (faceRight - faceLeft)) * 0.02);
            outputLeft = Math.Max(outputLeft, faceRight - outputWidth);
            // The right and bottom limits come after the left and top moves, so when the faces
            // fill the crop those limits win.
            outputTop = Math.Max(outputTop, faceBottom - outputHeight);
            outputTop = Math.Min(outputTop, faceTop);

            // Clamping last keeps the crop on the picture, even if that cuts a face the steps
            // above tried to keep in.
            int x = Math.Clamp((int)Math.Round(outputLeft), 0, width - outputWidth);
            int y = Math.Clamp((int)Math.Round(outputTop), 0, height - outputHeight);
            return new PartRect(x, y, outputWidth, outputHeight);
        }
    }
}
