using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace PrineZo.HelpForms
{
    /// <summary>
    /// Inserts the manual's screenshots into the page's RichTextBox, below the
    /// section each one belongs to.
    /// </summary>
    public static class HelpManualFigures
    {
        /// <summary>Wider than this and the picture is drawn down first, so the page is not.</summary>
        private const int MaxWidth = 840;

        /// <summary>
        /// Adds the figure that belongs under the named English section, at the foot
        /// of what is already in the box. Places nothing for a section that has none,
        /// and raises nothing. It can be called for every section without checking.
        /// </summary>
        public static void Append(RichTextBox box, string englishSection)
        {
            if (box == null || box.IsDisposed)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(englishSection))
            {
                return;
            }

            IReadOnlyList<ManualPicture> figures = UserManualLanguage.PicturesFor(englishSection);
            if (figures.Count == 0)
            {
                return;
            }

            // A read-only box rejects inserted text, so it is unlocked for the inserts and locked
            // again in the finally block, even when a figure fails.
            bool locked = box.ReadOnly;
            box.ReadOnly = false;
            try
            {
                foreach (ManualPicture figure in figures)
                {
                    AppendOne(box, figure.Path);
                }
            }
            finally
            {
                box.ReadOnly = locked;
            }
        }

        /// <summary>
        /// One bad or missing file is written to the trace and skipped, so the figures after it
        /// still appear.
        /// </summary>
        private static void AppendOne(RichTextBox box, string path)
        {
            try
            {
                using (Image source = Image.FromFile(path))
                using (Image picture = Fit(source))
                {
                    // The end of what is already there, with a line break between it
                    // and the picture.
                    box.Select(box.TextLength, 0);
                    box.SelectedText = "\r\n";
                    box.Select(box.TextLength, 0);
                    // Selecting the end again after the line break keeps the picture from
                    // replacing the selection or landing before the break.
                    box.SelectedRtf = ToRtf(picture);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is OutOfMemoryException ||
                                       ex is ArgumentException || ex is ExternalException)
            {
                Trace.WriteLine("warning: could not show manual picture " + path + ": " + ex.Message);
            }
        }

        /// <summary>
        /// A copy no wider than <see cref="MaxWidth"/>; a scaled copy is set to 96 DPI,
        /// so the size put in the RTF below is what is drawn.
        /// </summary>
        private static Image Fit(Image source)
        {
            // A zero width would divide by zero below, so such an image is only copied.
            if (source.Width <= MaxWidth || source.Width <= 0)
            {
                return new Bitmap(source);
            }

            // The height keeps the aspect ratio, e.g. 1680×1050 becomes 840×525; Math.Max keeps a
            // very flat image at one pixel or more.
            int height = Math.Max(1, source.Height * MaxWidth / source.Width);
            Bitmap scaled = new Bitmap(MaxWidth, height);
            scaled.SetResolution(96F, 96F);
            // The Graphics is disposed before the return, so the bitmap is returned fully drawn
            // and the caller owns it.
            using (Graphics graphics = Graphics.FromImage(scaled))
            {
                graphics.DrawImage(source, 0, 0, MaxWidth, height);
                return scaled;
            }
        }

        /// <summary>
        /// The PNG inside an \pict group. picw/pich are the picture's own size in
        /// pixels; picwgoal/pichgoal are what it is to occupy, in TWIPS (1440 to an
        /// inch), worked out from the picture's resolution.
        /// </summary>
        private static string ToRtf(Image image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                byte[] png = stream.ToArray();

                // A zero resolution would give an infinite goal size, so 96 DPI is assumed
                // instead.
                float horizontal = image.HorizontalResolution > 0F ? image.HorizontalResolution : 96F;
                float vertical = image.VerticalResolution > 0F ? image.VerticalResolution : 96F;
                // For example, 840 pixels at 96 DPI is 8.75 inches, which is 12600 twips.
                int goalWidth = Math.Max(1, (int)(image.Width / horizontal * 1440F));
                int goalHeight = Math.Max(1, (int)(image.Height / vertical * 1440F));

                // RTF embeds the picture as hex text, two characters per byte.
                StringBuilder hex = new StringBuilder(png.Length * 2);
                foreach (byte b in png)
                {
                    hex.Append(b.ToString("x2"));
                }

                return "{\\rtf1\\ansi{\\pict\\pngblip" +
                    "\\picw" + image.Width.ToString() + "\\pich" + image.Height.ToString() +
                    "\\picwgoal" + goalWidth.ToString() + "\\pichgoal" + goalHeight.ToString() + " " +
                    hex.ToString() + "}}";
            }
        }
    }
}
