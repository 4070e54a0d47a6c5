/*
 * Draws the two microphone bitmaps once, during type initialisation, and switches a pill button's
 * Icon between them. Every button is given the same two cached Image instances.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PrineZo.UI
{
    // The two states of the dictation button, as glyphs rather than words.
    //
    // Green for Ready and red for Recording, drawn on a white disc.
    public static class MicGlyph
    {
        public static readonly Color Ready = Color.FromArgb(0x15, 0x80, 0x3D);
        public static readonly Color Recording = Color.FromArgb(0xB9, 0x1C, 0x1C);

        /// <summary>
        /// These must stay below the colour fields, because static initialisers run in textual
        /// order; above them, Draw would receive Color.Empty.
        /// </summary>
        static readonly Image ReadyImage = Draw(Ready);
        static readonly Image RecordingImage = Draw(Recording);

        public static void ShowReady(RockPillButton button)
        {
            Apply(button, false);
        }

        public static void ShowRecording(RockPillButton button)
        {
            Apply(button, true);
        }

        public static void Apply(RockPillButton button, bool recording)
        {
            // A null or disposed button is ignored, not touched.
            if (button == null || button.IsDisposed)
                return;
            button.Icon = recording ? RecordingImage : ReadyImage;
        }

        static Bitmap Draw(Color color)
        {
            // A 64x64 image with an alpha channel, cleared to transparent, so the area outside the
            // white disc stays see-through.
            var bitmap = new Bitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.Clear(Color.Transparent);

                using (var backing = new SolidBrush(Color.White))
                    g.FillEllipse(backing, 1, 1, 62, 62);

                using (var body = new SolidBrush(color))
                using (var stroke = new Pen(color, 5f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                {
                    // The 20x30 capsule is centred on x 32. The arc sweeps 150 degrees clockwise
                    // from 15 degrees, which covers its lower half, and the stem runs down to a
                    // base line at y 54.
                    g.FillEllipse(body, 22, 8, 20, 30);
                    g.DrawArc(stroke, 14, 18, 36, 28, 15, 150);
                    g.DrawLine(stroke, 32, 46, 32, 54);
                    g.DrawLine(stroke, 22, 54, 42, 54);
                }
            }
            return bitmap;
        }
    }
}
