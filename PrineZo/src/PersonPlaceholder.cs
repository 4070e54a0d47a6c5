/*
 * Supplies the stock "no photo" figures for people and households and paints them in empty picture
 * boxes. For turns gender and birth date into an age group and a resource key, then loads each
 * figure once into a shared cache that is guarded by a lock. PngBytes adds PNG encodings for
 * figures, stored per Image instance. ShowWhenEmpty attaches one Paint handler to a PictureBox,
 * and that handler draws the figure, scaled to fit, whenever the box has no real image.
 * IsPlaceholder recognises the cached figures by reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PrineZo.Properties;

namespace PrineZo
{
    public static class PersonPlaceholder
    {
        public enum AgeGroup
        {
            Adult,

            Child,

            Toddler,

            Infant
        }

        /// <summary>
        /// Maps a figure key to its loaded image. The lock on this dictionary also serialises
        /// access in PngBytes.
        /// </summary>
        private static readonly Dictionary<string, Image> Cache = new Dictionary<string, Image>(StringComparer.Ordinal);

        /// <summary>
        /// Holds one PNG encoding per image instance. The weak table does not keep an image alive,
        /// and the entry goes away with its image.
        /// </summary>
        private static readonly ConditionalWeakTable<Image, byte[]> PngCache =
            new ConditionalWeakTable<Image, byte[]>();

        /// <summary>
        /// Holds each picture box's current placeholder without keeping the box alive.
        /// </summary>
        private static readonly ConditionalWeakTable<PictureBox, EmptyPicture> Empty =
            new ConditionalWeakTable<PictureBox, EmptyPicture>();

        private sealed class EmptyPicture
        {
            public Image Placeholder;
        }

        /// <summary>
        /// The gender-only overload passes no birth date, and the date overload uses today's date,
        /// so all overloads end in the three-argument version.
        /// </summary>
        public static Image For(string gender)
        {
            return For(gender, null);
        }

        public static Image For(string gender, DateTime? birthDate)
        {
            return For(gender, birthDate, DateTime.Today);
        }

        public static Image For(string gender, DateTime? birthDate, DateTime today)
        {
            // Only "Female" or "F", ignoring case and surrounding spaces, selects the girl or
            // woman figures. Any other value, including null, selects the male figures.
            bool female = IsFemale(gender);
            AgeGroup group = GroupOf(birthDate, today);
            string key;
            switch (group)
            {
                case AgeGroup.Infant:
                    key = female ? "infant-girl" : "infant-boy";
                    break;
                case AgeGroup.Toddler:
                    key = female ? "toddler-girl" : "toddler-boy";
                    break;
                case AgeGroup.Child:
                    key = female ? "girl" : "boy";
                    break;
                default:
                    key = female ? "woman" : "man";
                    break;
            }
            lock (Cache)
            {
                // Each key is loaded once and then reused, so every call for the same key returns
                // the same Image instance. IsPlaceholder depends on that.
                if (!Cache.TryGetValue(key, out Image image))
                {
                    image = Load(key);
                    Cache[key] = image;
                }
                return image;
            }
        }

        public static AgeGroup GroupOf(DateTime? birthDate, DateTime today)
        {
            int? age = CalendarDay.Age(birthDate, today);
            // An unknown age falls back to the adult figure.
            if (!age.HasValue) return AgeGroup.Adult;
            int years = age.Value;
            // Ages below 2 are Infant, 2 to 3 are Toddler, 4 to 16 are Child, and 17 or older are
            // Adult. For example, an age of 3 gives Toddler and an age of 16 gives Child.
            if (years < 2) return AgeGroup.Infant;
            if (years <= 3) return AgeGroup.Toddler;
            if (years <= 16) return AgeGroup.Child;
            return AgeGroup.Adult;
        }

        public static Image Household()
        {
            lock (Cache)
            {
                if (!Cache.TryGetValue("household", out Image image))
                {
                    image = Resources.placeholder_household;
                    Cache["household"] = image;
                }
                return image;
            }
        }

        public static Image ForHousehold(IReadOnlyList<(string Gender, DateTime? BirthDate)> people)
        {
            // Two or more people share the household figure. One person gets their own figure, and
            // an empty list gets the figure for no gender and no birth date.
            if (people.Count >= 2) return Household();
            if (people.Count == 1) return For(people[0].Gender, people[0].BirthDate);
            return For(null);
        }

        public static byte[] PngBytes(Image placeholder)
        {
            if (placeholder == null) return null;

            lock (Cache)
            {
                // A figure already encoded returns the same byte array, so callers share that
                // array.
                if (PngCache.TryGetValue(placeholder, out byte[] existing)) return existing;
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        placeholder.Save(stream, ImageFormat.Png);
                        byte[] bytes = stream.ToArray();
                        PngCache.AddOrUpdate(placeholder, bytes);
                        return bytes;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and return null without being cached, so the next call
                    // tries again.
                    SimpleFileLogger.LogWarning("Placeholder: the no-photo figure could not be encoded for the directory.", ex);
                    return null;
                }
            }
        }

        public static void ShowWhenEmpty(PictureBox box, Image placeholder)
        {
            if (box == null) return;
            bool added = false;
            // The factory runs only when the box has no record yet. The added flag therefore makes
            // sure the Paint handler is attached once per box.
            EmptyPicture record = Empty.GetValue(box, _ =>
            {
                added = true;
                return new EmptyPicture();
            });
            if (added) box.Paint += PaintEmpty;
            // Later calls only swap the figure. Passing null stops the drawing, but the handler
            // stays attached.
            record.Placeholder = placeholder;
            box.Invalidate();
        }

        private static void PaintEmpty(object sender, PaintEventArgs e)
        {
            // Draws only while the box has no image of its own. Once a real photo is set, nothing
            // is painted over it.
            if (!(sender is PictureBox box) || box.Image != null) return;
            if (!Empty.TryGetValue(box, out EmptyPicture record) || record.Placeholder == null) return;
            Image image = record.Placeholder;

            Rectangle bounds = box.ClientRectangle;
            if (bounds.Width <= 0 || bounds.Height <= 0) return;
            // Scales to fit while keeping the aspect ratio. For a 200×100 box and a 64×64 figure,
            // the scale is min(3.125, 1.5625) = 1.5625, giving a 100×100 figure at x = 50, y = 0.
            float scale = Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height);
            int width = Math.Max(1, (int)(image.Width * scale));
            int height = Math.Max(1, (int)(image.Height * scale));
            Rectangle target = new Rectangle(
                bounds.X + (bounds.Width - width) / 2,
                bounds.Y + (bounds.Height - height) / 2,
                width,
                height);
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.DrawImage(image, target);
        }

        public static bool IsPlaceholder(Image image)
        {
            if (image == null) return false;
            // Matches only the cached instances, by reference. A copy, or an image decoded from
            // PngBytes, is not recognised.
            lock (Cache)
                return Cache.Values.Any(cached => ReferenceEquals(cached, image));
        }

        private static bool IsFemale(string gender)
        {
            string value = (gender ?? string.Empty).Trim();
            return value.Equals("Female", StringComparison.OrdinalIgnoreCase) ||
                   value.Equals("F", StringComparison.OrdinalIgnoreCase);
        }

        private static Image Load(string key)
        {
            switch (key)
            {
                case "woman":
                    return Resources.placeholder_woman;
                case "boy":
                    return Resources.placeholder_boy;
                case "girl":
                    return Resources.placeholder_girl;
                case "toddler-boy":
                    return Resources.placeholder_toddler_boy;
                case "toddler-girl":
                    return Resources.placeholder_toddler_girl;
                case "infant-boy":
                    return Resources.placeholder_infant_boy;
                case "infant-girl":
                    return Resources.placeholder_infant_girl;
                default:
                    // Unknown keys, including "man", fall back to the man figure.
                    return Resources.placeholder_man;
            }
        }
    }
}
