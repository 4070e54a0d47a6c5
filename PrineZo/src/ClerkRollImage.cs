/*
 * Reads a scanned sign-in sheet: the bitmap is turned to grayscale, aligned by
 * ClerkRollRules.AlignSheet, and each slot's tick box is measured for dark pixels so
 * ClerkRollRules.ReadMark can score it. Read returns a PageRead flagged unreliable when the bitmap
 * or side is missing, no alignment is found, or TooManyMarks rejects the count. CodePng and
 * LinePng cut PNG crops from a copy rotated upright by the alignment's turns, and LinePng takes a
 * SheetAlign such as the one CodePng returns through its out parameter. Boxes are clamped to the
 * page before cropping.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace PrineZo
{
    public static class ClerkRollImage
    {
        public static PageRead Read(Bitmap? bitmap, SignInSide side, string header)
        {
            PageRead page = new PageRead { Header = header ?? string.Empty };
            if (bitmap == null || side == null)
            {
                page.Reliable = false;
                return page;
            }

            // Alignment runs on the grayscale copy; the counting below reads the pixel buffer and
            // size that AlignSheet returns, not luma.
            byte[] luma = Gray(bitmap);
            SheetAlign align = ClerkRollRules.AlignSheet(luma, bitmap.Width, bitmap.Height);
            if (!align.Found)
            {
                page.Reliable = false;
                return page;
            }

            int answered = 0;
            foreach (SignInSlot slot in side.Slots)
            {
                SlotBox box = ClerkRollRules.MappedBox(align, slot.Column, slot.Row);
                // The inset keeps the box border out of the count: at least 2 pixels, or an eighth
                // of the width, so a 40 by 40 box loses 5 on every side and leaves a 30 by 30
                // interior of 900 pixels.
                int inset = Math.Max(2, box.Width / 8);
                int dark = CountDark(align.Pixels, align.Width, align.Height, box, inset);
                // Held at 1 or more so ReadMark never gets a zero area when the inset swallows a
                // tiny box.
                int usable = Math.Max(1, (box.Width - inset * 2) * (box.Height - inset * 2));
                int mark = ClerkRollRules.ReadMark(dark, usable);
                // Marks are keyed by column times 31 plus row, so column 1, row 4 is stored under
                // 35.
                page.Marks[slot.Column * 31 + slot.Row] = mark;
                if (mark != 0)
                {
                    answered++;
                }
            }

            // When TooManyMarks rejects the count, every mark found is dropped and the page is
            // flagged unreliable instead of blank.
            if (ClerkRollRules.TooManyMarks(answered, side.Slots.Count))
            {
                page.Marks.Clear();
                page.Reliable = false;
                return page;
            }
            // Blank means the page aligned and was read but no slot scored a mark.
            page.Blank = answered == 0;
            return page;
        }

        public static byte[] CodePng(Bitmap? bitmap, out SheetAlign align)
        {
            byte[] luma = Gray(bitmap);
            // The out align reports whether alignment was found; when it was not, an empty array
            // is returned and no crop is made.
            align = ClerkRollRules.AlignSheet(luma, bitmap.Width, bitmap.Height);
            if (!align.Found)
            {
                return System.Array.Empty<byte>();
            }
            using Bitmap fixedPage = Upright(bitmap, align.Turns);
            return Crop(fixedPage, align, ClerkRollRules.MappedCodeBox(align));
        }

        public static byte[] LinePng(Bitmap? bitmap, SheetAlign align, int column, int row)
        {
            if (!align.Found)
            {
                return System.Array.Empty<byte>();
            }
            using Bitmap fixedPage = Upright(bitmap, align.Turns);
            // From here the rotated copy stands in for the input, so all clamping below uses the
            // upright size.
            bitmap = fixedPage;
            SlotBox box = ClerkRollRules.MappedBox(align, column, row);
            // The handwriting area starts 4 points right of the tick box, past its border, and runs
            // 216 points to the column's end, scaled by ScaleX and cut off at the page edge.
            double scale = align.ScaleX <= 0 ? 1 : align.ScaleX;
            int left = Math.Clamp(box.X + box.Width + (int)System.Math.Round(4d * scale), 0, Math.Max(0, bitmap.Width - 1));
            int top = Math.Clamp(box.Y, 0, Math.Max(0, bitmap.Height - 1));
            int wide = Math.Max(1, (int)System.Math.Round(216d * scale));
            // Width is cut to what remains right of left and height to what remains below top, so
            // the crop never runs past the page; both stay at least 1.
            wide = Math.Min(wide, Math.Max(1, bitmap.Width - left));
            int high = Math.Max(1, Math.Min(bitmap.Height - top, box.Height));
            return Crop(bitmap, new Rectangle(left, top, wide, high));
        }

        private static Bitmap Upright(Bitmap bitmap, int turns)
        {
            // Rotation happens on a copy so the caller's bitmap is untouched, and the caller
            // disposes the copy; RotateFlip turns clockwise, and any turns value other than 1, 2
            // or 3 leaves the copy unrotated.
            Bitmap copy = new Bitmap(bitmap);
            if (turns == 1)
            {
                copy.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            else if (turns == 2)
            {
                copy.RotateFlip(RotateFlipType.Rotate180FlipNone);
            }
            else if (turns == 3)
            {
                copy.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            return copy;
        }

        private static byte[] Gray(Bitmap bitmap)
        {
            byte[] pixels = new byte[bitmap.Width * bitmap.Height];
            for (int y = 0; y < bitmap.Height; y++)
            {
                int row = y * bitmap.Width;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    // Weights of 30, 59 and 11 per hundred give a luma value; pure red (255, 0, 0)
                    // maps to 7650 / 100 = 76.
                    pixels[row + x] = (byte)((c.R * 30 + c.G * 59 + c.B * 11) / 100);
                }
            }
            return pixels;
        }

        private static int CountDark(byte[] pixels, int width, int height, SlotBox box, int inset)
        {
            int left = Math.Clamp(box.X + inset, 0, width);
            int top = Math.Clamp(box.Y + inset, 0, height);
            // Right and bottom are clamped to no less than left and top, so a box partly or fully
            // off the page yields an empty range and a count of zero.
            int right = Math.Clamp(box.X + box.Width - inset, left, width);
            int bottom = Math.Clamp(box.Y + box.Height - inset, top, height);
            int dark = 0;
            for (int y = top; y < bottom; y++)
            {
                int row = y * width;
                for (int x = left; x < right; x++)
                {
                    // A pixel counts as dark below 96, so the pure red at 76 counts while mid gray
                    // at 128 does not.
                    if (pixels[row + x] < 96)
                    {
                        dark++;
                    }
                }
            }
            return dark;
        }

        private static byte[] Crop(Bitmap bitmap, SheetAlign align, SlotBox box)
        {
            // The start is clamped inside the page and the size to what remains, at least 1 pixel,
            // so Clone gets a rectangle inside the bitmap.
            int left = Math.Clamp(box.X, 0, Math.Max(0, bitmap.Width - 1));
            int top = Math.Clamp(box.Y, 0, Math.Max(0, bitmap.Height - 1));
            int wide = Math.Max(1, Math.Min(bitmap.Width - left, box.Width));
            int high = Math.Max(1, Math.Min(bitmap.Height - top, box.Height));
            return Crop(bitmap, new Rectangle(left, top, wide, high));
        }

        private static byte[] Crop(Bitmap bitmap, Rectangle rect)
        {
            using Bitmap part = bitmap.Clone(rect, PixelFormat.Format24bppRgb);
            using System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // The crop is copied as 24-bit RGB and encoded as PNG in memory; the crop and the
            // stream are both disposed once the bytes are taken.
            part.Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }
    }
}
