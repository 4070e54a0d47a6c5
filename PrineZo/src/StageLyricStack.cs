/*
 * Shows one stage slide on a black surface in one of three layouts chosen by Apply. With no
 * chords, only the lyrics label in the table is shown. In chords-only mode, the chord label is
 * shown with a pixel-sized font and the lyrics label is hidden. Otherwise the table is hidden and
 * OnPaint draws lyrics and chords together with fonts this control owns. FitLyricFont sizes the
 * lyrics font in every layout that shows lyrics. Fonts held for painting are replaced on each
 * placed Apply and disposed with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrineZo
{
    internal sealed partial class StageLyricStack : UserControl
    {
        /// <summary>
        /// Starts at -1 so the first FitLyricFont can never match the cache and always installs a
        /// font.
        /// </summary>
        private float _lyricSize = -1;

        /// <summary>
        /// True only when chords exist and the mode is not chords-only; OnPaint draws nothing
        /// unless it is set.
        /// </summary>
        private bool _placeChords;
        private string _placeLyrics = string.Empty;
        private string _placeChordText = string.Empty;
        private Font? _placeLyricFont;
        private Font? _placeChordFont;
        private Color _placeChordInk = Color.White;

        public StageLyricStack()
        {
            InitializeComponent();
            // The placed layout is painted by hand, so a resize must trigger a full repaint.
            SetStyle(ControlStyles.ResizeRedraw, true);
            Disposed += (_, _) =>
            {
                _placeLyricFont?.Dispose();
                _placeChordFont?.Dispose();
            };
        }

        public void Apply(string? lyrics, string? chords, string? mode, Size stage, int chordPoints = 0, Color? chordColor = null)
        {
            var hasChords = SongStageChart.HasChords(chords);
            // Example: chords present with a chords-only mode shows only the chord label; chords
            // present with any other mode sets _placeChords and shows neither table label.
            var chordsOnly = hasChords && StageChordChoice.IsChordsOnly(mode);

            _placeChords = hasChords && !chordsOnly;
            LabelStageChords.Visible = hasChords && chordsOnly;
            LabelStageLyrics.Visible = !chordsOnly;
            LabelStageLyrics.Text = lyrics ?? string.Empty;

            if (!hasChords)
            {
                TableLyricChord.Visible = true;
                FitLyricFont();
                return;
            }

            if (_placeChords)
            {
                // Runs before the label font is copied below, so the painted lyrics use the fitted
                // size.
                FitLyricFont();
                _placeLyrics = lyrics ?? string.Empty;
                _placeChordText = chords ?? string.Empty;
                _placeChordInk = chordColor ?? Color.White;
                var points = StageChordPaint.Pixels(chordPoints, Math.Max(1, stage.Width), Math.Max(1, stage.Height));
                // A copy, because FitLyricFont disposes the label's font when it replaces it.
                var ownedLyricFont = new Font(LabelStageLyrics.Font, LabelStageLyrics.Font.Style);
                var ownedChordFont = new Font("Segoe UI", Math.Max(1f, points), FontStyle.Bold, GraphicsUnit.Pixel);
                // New fonts are built before the old ones are released, so OnPaint never sees a
                // disposed font.
                _placeLyricFont?.Dispose();
                _placeChordFont?.Dispose();
                _placeLyricFont = ownedLyricFont;
                _placeChordFont = ownedChordFont;
                TableLyricChord.Visible = false;
                Invalidate();
                return;
            }

            TableLyricChord.Visible = true;
            var pixels = StageChordPaint.Pixels(chordPoints, Math.Max(1, stage.Width), Math.Max(1, stage.Height));
            var chordFont = new Font("Segoe UI", Math.Max(1f, pixels), FontStyle.Bold, GraphicsUnit.Pixel);

            LabelStageChords.ForeColor = chordColor ?? Color.White;
            // Kept so it can be disposed once the label no longer uses it.
            var previous = LabelStageChords.Font;
            LabelStageChords.Font = chordFont;

            var display = SongStageChart.ForStage(chords);
            // Measured against the whole control, not the label, and clamped to at least 1 pixel.
            var labelWidth = Math.Max(1, ClientSize.Width);
            var labelHeight = Math.Max(1, ClientSize.Height);
            // An empty string is measured as a space so it counts as one line; the height is
            // unbounded, so the result shows whether the text overflows the client height.
            var needed = TextRenderer.MeasureText(display.Length == 0 ? " " : display, chordFont,
                new Size(labelWidth, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
            if (needed.Height > labelHeight)
            {
                display = SongStageChart.Fitting(display, chordFont, labelWidth, labelHeight);
            }
            LabelStageChords.Text = display;

            if (!ReferenceEquals(previous, chordFont))
            {
                previous.Dispose();
            }

            // Lays out the labels before fitting; in chords-only mode the lyrics label is hidden
            // and FitLyricFont returns at once.
            PerformLayout();
            FitLyricFont();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!_placeChords || _placeLyricFont == null || _placeChordFont == null)
            {
                return;
            }

            StageChordPlacement.Paint(e.Graphics, ClientRectangle, _placeLyrics, _placeChordText,
                _placeLyricFont, _placeChordFont, Color.White, _placeChordInk);
        }

        private void FitLyricFont()
        {
            // Nothing to fit when neither the painted layout nor the lyrics label shows lyrics.
            if (!_placeChords && !LabelStageLyrics.Visible)
            {
                return;
            }

            var labelWidth = Math.Max(1, LabelStageLyrics.ClientSize.Width);
            var labelHeight = Math.Max(1, LabelStageLyrics.ClientSize.Height);
            // A label shorter than 8 pixels falls back to the control's full client area.
            if (labelHeight < 8 && Parent != null)
            {
                labelHeight = Math.Max(1, ClientSize.Height);
                labelWidth = Math.Max(1, ClientSize.Width);
            }

            var text = LabelStageLyrics.Text ?? string.Empty;
            // Tries 54, 52, … 18 points (19 sizes), keeping 8 pixels of width and 4 of height as
            // margin; if even 18 is too tall, chosen is still 18 because it is set before the
            // check.
            float size = 54;
            float chosen = 18;
            while (size >= 18)
            {
                using var probe = new Font("Segoe UI", size, FontStyle.Regular);
                Size needed = TextRenderer.MeasureText(text.Length == 0 ? " " : text, probe,
                    new Size(Math.Max(1, labelWidth - 8), int.MaxValue),
                    TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                chosen = size;
                if (needed.Height <= Math.Max(1, labelHeight - 4))
                {
                    break;
                }
                size -= 2;
            }

            // The same size within 0.1 keeps the current font, so repeated calls do not churn
            // fonts.
            if (Math.Abs(_lyricSize - chosen) < 0.1f)
            {
                return;
            }

            var font = new Font("Segoe UI", chosen, FontStyle.Regular);
            var previous = LabelStageLyrics.Font;
            LabelStageLyrics.Font = font;
            _lyricSize = chosen;
            if (!ReferenceEquals(previous, font))
            {
                previous.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
