/*
 * Turns a lyric block and a chord block, typed as space-aligned rows where each chord sits over
 * the character it belongs to, into pixel rows for a projector. Layout pairs each lyric line with
 * its chord line, Wrap breaks the lyric into runs that fit the width, Place maps each chord's
 * character column onto a wrapped run and a pixel offset, and Spread pushes colliding chords right
 * or onto extra chord lines. Paint and Height walk the same Layout rows, so the measured height
 * matches what is drawn. Pieces and Arrange reuse Wrap, Place and Spread to give the same split as
 * text pieces or renumbered anchors.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineZo;

namespace PrineZo
{
    /// <summary>
    /// Column is the character offset of the chord's first character within its typed chord row.
    /// </summary>
    public readonly struct StageChordMark
    {
        public StageChordMark(int column, string symbol)
        {
            Column = column;
            Symbol = symbol ?? string.Empty;
        }

        public int Column { get; }
        public string Symbol { get; }
    }

    /// <summary>
    /// X is the pixel offset from the left of the lyric row; VisualLine is the wrapped lyric row
    /// from Place, or the chord line index from Arrange.
    /// </summary>
    public readonly struct StageChordAnchor
    {
        public StageChordAnchor(string symbol, int column, int visualLine, int x)
            : this(symbol, column, visualLine, x, 0)
        {
        }

        /// <summary>
        /// Width is the painted cell width in pixels, 0 from the shorter constructor and negative
        /// values clamped to 0; Paint treats 0 as reaching the right edge of the box.
        /// </summary>
        public StageChordAnchor(string symbol, int column, int visualLine, int x, int width)
        {
            Symbol = symbol ?? string.Empty;
            Column = column;
            VisualLine = visualLine;
            X = x;
            Width = width < 0 ? 0 : width;
        }

        public string Symbol { get; }
        public int Column { get; }
        public int VisualLine { get; }
        public int X { get; }
        public int Width { get; }
    }

    /// <summary>A lyric row with its chords positioned above it.</summary>
    public readonly struct StageChordPiece
    {
        public StageChordPiece(string lyric, string chords)
        {
            Lyric = lyric ?? string.Empty;
            Chords = chords ?? string.Empty;
        }

        public string Lyric { get; }
        public string Chords { get; }
    }

    /// <summary>
    /// Pixel placement for a chord row above its lyric row. <c>Marks</c> reads the
    /// space-separated chord row; <c>Paint</c> is the single UI path. Every output anchor names
    /// the painted lyric row it belongs to, so a chord sits over the lyric that follows it.
    /// </summary>
    public static class StageChordPlacement
    {
        /// <summary>
        /// The same flags serve measuring and drawing, so WidthOf results line up with the painted
        /// glyphs; SingleLine keeps TextRenderer from wrapping on its own.
        /// </summary>
        public const TextFormatFlags Flags =
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix |
            TextFormatFlags.SingleLine;

        /// <summary>
        /// Start and Next are character offsets into the whole lyric; a chord whose column falls in
        /// [Start, Next) belongs to this run.
        /// </summary>
        private readonly struct StageChordRun
        {
            public StageChordRun(string text, int start, int drawn, int next)
            {
                Text = text; Start = start; Drawn = drawn; Next = next;
            }
            public string Text { get; }
            public int Start { get; }   // char in the lyric this run begins at
            public int Drawn { get; }   // chars painted on this line
            public int Next { get; }    // char the next line starts at (Drawn plus a wrap space)
        }

        /// <summary>
        /// A chord row carries anchors and empty Text; a lyric row carries Text and no anchors.
        /// </summary>
        private readonly struct StageChordRow
        {
            public StageChordRow(string text, bool chords, int height, IReadOnlyList<StageChordAnchor> anchors)
            { Text = text; Chords = chords; Height = height; Anchors = anchors; }
            public string Text { get; }
            public bool Chords { get; }
            public int Height { get; }
            public IReadOnlyList<StageChordAnchor> Anchors { get; }
        }

        /// <summary>Each chord and the column it is typed over, leftmost first.</summary>
        public static IReadOnlyList<StageChordMark> Marks(string? chordRow)
        {
            // Example: "G   D7 Em" gives (0, G), (4, D7), (7, Em); runs of spaces only separate
            // chords.
            var row = chordRow ?? string.Empty;
            var marks = new List<StageChordMark>();
            int index = 0;
            while (index < row.Length)
            {
                if (row[index] == ' ') { index++; continue; }
                int start = index;
                while (index < row.Length && row[index] != ' ') { index++; }
                marks.Add(new StageChordMark(start, row.Substring(start, index - start)));
            }
            return marks;
        }

        /// <summary>
        /// x is the pixel width of the chosen run's text before the column. Example: "amazing
        /// grace" wrapped as "amazing" (Start 0, Next 8) and "grace" (Start 8, Next 13); a chord at
        /// column 9 lands on row 1 at x = WidthOf("g"), and one at column 7, over the break space,
        /// lands at the end of row 0.
        /// </summary>
        public static IReadOnlyList<StageChordAnchor> Place(
            string? lyric, string? chordRow,
            Font lyricFont, int width)
        {
            string text = lyric ?? string.Empty;
            var runs = Wrap(text, lyricFont, Math.Max(1, width));
            var anchors = new List<StageChordAnchor>();
            foreach (var mark in Marks(chordRow))
            {
                int column = mark.Column;
                if (column < 0) column = 0;
                // With no lyric, every chord goes to row 0 at x 0, and Spread later lines them up.
                if (text.Length == 0)
                {
                    anchors.Add(new StageChordAnchor(mark.Symbol, column, 0, 0));
                    continue;
                }
                // Columns past the lyric end clamp to it, so trailing chords share the end of the
                // last row; the anchor still records the typed column.
                if (column > text.Length) column = text.Length;

                int line = runs.Count - 1;
                int within = 0;
                for (int index = 0; index < runs.Count; index++)
                {
                    var run = runs[index];
                    int nextUsedColumn = run.Start + run.Drawn;
                    bool lastLyricUse = index == runs.Count - 1;
                    // A run is skipped only when the column is past both its text and its wrap
                    // space; the last run takes every column left over.
                    if (column >= nextUsedColumn && !lastLyricUse && column >= run.Next)
                        continue;
                    if (column >= run.Start && column < run.Next || lastLyricUse)
                    {
                        line = index;
                        within = column - run.Start;
                        if (within < 0) within = 0;
                        if (within > run.Text.Length) within = run.Text.Length;
                        break;
                    }
                }

                var chosen = runs[line];
                int x = WidthOf(chosen.Text.Substring(0, Math.Min(within, chosen.Text.Length)), lyricFont);
                anchors.Add(new StageChordAnchor(mark.Symbol, mark.Column, line, x));
            }
            return anchors;
        }

        /// <summary>
        /// Public chord model: place each mark over its lyric, then move a colliding mark right of its
        /// predecessor by one space; a mark that overflows the width starts a new chord line.
        /// </summary>
        public static IReadOnlyList<StageChordAnchor> Arrange(
            string? lyric, string? chordRow,
            Font lyricFont, Font chordFont, int width)
        {
            // Visual lines restart from 0 and count chord lines only: a lyric row without chords
            // gets no number, and one whose chords overflow gets two.
            var placed = Place(lyric, chordRow, lyricFont, width);
            var arranged = new List<StageChordAnchor>();
            int visualLine = 0;
            foreach (var visualLineAnchors in placed.GroupBy(anchor => anchor.VisualLine))
            {
                foreach (var laid in Spread(visualLineAnchors.ToList(), chordFont, width))
                {
                    foreach (var anchor in laid)
                        arranged.Add(new StageChordAnchor(anchor.Symbol, anchor.Column, visualLine, anchor.X,
                            anchor.Width));
                    visualLine++;
                }
            }
            return arranged;
        }

        /// <summary>
        /// Chord-over-lyric pieces, one per wrapped lyric row, each with the chords typed over it.
        /// </summary>
        public static IReadOnlyList<StageChordPiece> Pieces(
            string? lyric, string? chordRow, Font lyricFont, int width)
        {
            string text = lyric ?? string.Empty;
            string row = chordRow ?? string.Empty;
            var runs = Wrap(text, lyricFont, Math.Max(1, width));
            // An unwrapped lyric keeps its chord row verbatim, spacing included.
            if (runs.Count <= 1) return new[] { new StageChordPiece(text, row) };

            var marks = Marks(chordRow);
            var pieces = new List<StageChordPiece>(runs.Count);
            for (int index = 0; index < runs.Count; index++)
            {
                var run = runs[index];
                bool last = index == runs.Count - 1;
                // A run owns marks from its Start up to its Next, including one over its wrap
                // space; the last run also takes marks past the lyric end.
                var end = last ? int.MaxValue : run.Next;
                var keptMarks = new List<StageChordMark>();
                foreach (var mark in marks)
                {
                    if (mark.Column < run.Start) continue;
                    if (!last && mark.Column >= end) continue;
                    // Columns are re-based to the run start so ChordRow lays them over the run's
                    // own text.
                    int column = mark.Column - run.Start;
                    if (column < 0) column = 0;
                    keptMarks.Add(new StageChordMark(column, mark.Symbol));
                }
                pieces.Add(new StageChordPiece(run.Text, ChordRow(keptMarks)));
            }
            return pieces;
        }

        /// <summary>
        /// Measures the unwrapped single-line width with the shared flags; empty text is 0 without
        /// a measuring call.
        /// </summary>
        public static int WidthOf(string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            return TextRenderer.MeasureText(
                text, font, new Size(int.MaxValue, int.MaxValue), Flags).Width;
        }

        /// <summary>
        /// Built from the same Layout as Paint, so it equals the total height Paint steps through
        /// for the same box width.
        /// </summary>
        public static int Height(string lyrics, string? chords, Font lyricFont, Font chordFont, int width) =>
            Layout(lyrics, chords, lyricFont, chordFont, width).Sum(row => row.Height);

        /// <summary>
        /// Rows are drawn top to bottom; drawing stops at the first row starting at or below the
        /// box bottom, while a row starting above it is drawn even if it runs past. Chords use
        /// chordInk when given, else ink.
        /// </summary>
        public static void Paint(
            Graphics graphics, Rectangle box, string lyrics, string? chords,
            Font lyricFont, Font chordFont, Color ink, Color? chordInk = null)
        {
            Color chordColor = chordInk ?? ink;
            int y = box.Y;
            foreach (var row in Layout(lyrics, chords, lyricFont, chordFont, box.Width))
            {
                if (y >= box.Bottom) return;
                if (row.Chords)
                {
                    foreach (var anchor in row.Anchors)
                    {
                        int width = anchor.Width > 0 ? anchor.Width : Math.Max(1, box.Right - (box.X + anchor.X));
                        var cell = new Rectangle(box.X + anchor.X, y, Math.Max(1, width), row.Height);
                        TextRenderer.DrawText(graphics, anchor.Symbol, chordFont, cell,
                            chordColor, Flags);
                    }
                }
                else
                {
                    var text = new Rectangle(box.X, y, Math.Max(1, box.Width), row.Height);
                    TextRenderer.DrawText(graphics, row.Text, lyricFont, text, ink, Flags);
                }
                y += row.Height;
            }
        }

        /// <summary>Visual rows in painted order, exactly those stage rendering uses.</summary>
        private static List<StageChordRow> Layout(
            string lyrics, string? chords, Font lyricFont, Font chordFont, int width)
        {
            // Chord rows come before the lyric row they belong to, and a wrapped line gives one
            // lyric row per run, each with its own chord rows above. Example: 2 lyric lines and 3
            // chord lines give 3 pairs, the third with an empty lyric.
            var lyricLines = Lines(lyrics);
            // The chord text goes through SongStageChart.StageRows, which keeps leading blank rows;
            // line n of the chords pairs with lyric line n, and the shorter list is padded with
            // empty lines.
            var chordLines = SongStageChart.StageRows(chords);
            int lines = Math.Max(lyricLines.Length, chordLines.Length);
            int span = Math.Max(1, width);
            int lyricHeight = Math.Max(1, lyricFont.Height);
            int chordHeight = Math.Max(1, chordFont.Height);
            var rows = new List<StageChordRow>();
            for (int line = 0; line < lines; line++)
            {
                string lyricLine = line < lyricLines.Length ? lyricLines[line] : string.Empty;
                string chordLine = line < chordLines.Length ? chordLines[line] : string.Empty;
                var lyricVisualRows = Wrap(lyricLine, lyricFont, span);
                var placed = Place(lyricLine, chordLine, lyricFont, span);
                // visual counts down while visualIndex runs from 0 up to the row count minus one,
                // so rows come out in reading order.
                for (int visual = Math.Max(1, lyricVisualRows.Count); visual > 0; visual--)
                {
                    int visualIndex = Math.Max(1, lyricVisualRows.Count) - visual;
                    var visualAnchors = new List<StageChordAnchor>();
                    foreach (var anchor in placed)
                        if (anchor.VisualLine == visualIndex) visualAnchors.Add(anchor);
                    // Spread can return several chord lines for one lyric row when chords
                    // overflow; an empty group adds no row.
                    foreach (var laid in Spread(visualAnchors, chordFont, span))
                    {
                        if (laid.Count > 0)
                            rows.Add(new StageChordRow(string.Empty, true, chordHeight, laid));
                    }
                    string visualLyric = visualIndex < lyricVisualRows.Count
                        ? lyricVisualRows[visualIndex].Text : string.Empty;
                    // A blank single-row lyric still gets a lyric-height row, keeping the gap of
                    // an empty line.
                    if (visualLyric.Length > 0 || lyricVisualRows.Count <= 1)
                        rows.Add(new StageChordRow(visualLyric, false, lyricHeight,
                            Array.Empty<StageChordAnchor>()));
                }
            }
            return rows;
        }

        /// <summary>
        /// Keeps anchors in order, pushing each to at least one space width past the previous
        /// chord's end; one that then overflows starts a new chord line at x 0 unless it already
        /// sits at 0. Example: space 10, width 300: G at 0 (20 wide) sets the cursor to 30, D7 at
        /// 25 moves to 30 (30 wide, cursor 70), Em at 290 (25 wide) would end at 315 and wraps to x
        /// 0 on a second line.
        /// </summary>
        private static List<IReadOnlyList<StageChordAnchor>> Spread(
            IReadOnlyList<StageChordAnchor> anchors, Font chordFont, int width)
        {
            var lines = new List<IReadOnlyList<StageChordAnchor>>();
            if (anchors.Count == 0) return lines;
            int space = Math.Max(1, WidthOf(" ", chordFont));
            int span = Math.Max(1, width);
            var line = new List<StageChordAnchor>();
            int cursor = 0;
            foreach (var anchor in anchors)
            {
                int inkWidth = Math.Max(1, WidthOf(anchor.Symbol, chordFont));
                int startX = anchor.X;
                if (line.Count > 0 && startX < cursor) startX = cursor;
                if (startX + inkWidth > span && startX > 0)
                {
                    if (line.Count > 0)
                    {
                        lines.Add(line);
                        line = new List<StageChordAnchor>();
                    }
                    startX = 0;
                }
                line.Add(new StageChordAnchor(anchor.Symbol, anchor.Column,
                    anchor.VisualLine, startX, inkWidth));
                cursor = startX + inkWidth + space;
            }
            if (line.Count > 0) lines.Add(line);
            return lines;
        }

        /// <summary>Greedy fit: breaks <paramref name="text"/> into runs that paint in <paramref name="width"/> pixels, preferring a break at a space.</summary>
        private static IReadOnlyList<StageChordRun> Wrap(string text, Font font, int width)
        {
            // Example: in "amazing grace" with 10 characters fitting, the last space before the
            // cut is at 7, so run 0 is "amazing" (Start 0, Drawn 7, Next 8). Empty text still
            // yields one empty run so callers always have a row to place chords on.
            var runs = new List<StageChordRun>();
            if (text.Length == 0) { runs.Add(new StageChordRun(string.Empty, 0, 0, 0)); return runs; }
            int start = 0;
            while (start < text.Length)
            {
                int drawn = Fit(text, start, font, width);
                if (drawn < 1) drawn = 1; // one glyph never fits: keep painting rather than dying
                int used = drawn;
                int next = drawn;
                if (start + drawn < text.Length)
                {
                    // Searches backward from the last fitted character down to start for a break
                    // space.
                    int blank = text.LastIndexOf(' ', start + drawn - 1, drawn);
                    if (blank >= start)
                    {
                        used = blank - start;
                        next = blank - start + 1;
                        // A space at the very start of the run would give an empty run, so the run
                        // breaks mid-word at the full fit instead.
                        if (used < 1) { used = drawn; next = drawn; }
                    }
                }
                runs.Add(new StageChordRun(text.Substring(start, used), start, used, start + next));
                start += next;
            }
            return runs;
        }

        /// <summary>
        /// Binary search on the character count from start for the largest prefix whose measured
        /// width fits, or 1 if none does; it relies on width growing with length.
        /// </summary>
        private static int Fit(string text, int start, Font font, int width)
        {
            int make = 1;
            int low = 1;
            int high = text.Length - start;
            while (low <= high)
            {
                int middle = (low + high) / 2;
                if (WidthOf(text.Substring(start, middle), font) <= width)
                {
                    make = middle;
                    low = middle + 1;
                }
                else high = middle - 1;
            }
            return make;
        }

        /// <summary>
        /// Later marks overwrite earlier ones where they overlap, and trailing spaces are trimmed.
        /// Example: (0, G) and (2, D7) give "G D7".
        /// </summary>
        private static string ChordRow(IReadOnlyList<StageChordMark> marks)
        {
            if (marks.Count == 0) return string.Empty;
            int width = 0;
            foreach (var mark in marks)
            {
                int end = mark.Column + mark.Symbol.Length;
                if (end > width) width = end;
            }
            var row = new char[Math.Max(0, width)];
            for (int index = 0; index < row.Length; index++) row[index] = ' ';
            foreach (var mark in marks)
            {
                string symbol = mark.Symbol;
                for (int index = 0; index < symbol.Length && mark.Column + index < row.Length; index++)
                    row[mark.Column + index] = symbol[index];
            }
            return new string(row).TrimEnd();
        }

        /// <summary>
        /// CRLF, CR and LF all count as breaks; null or empty gives one empty line, and a trailing
        /// break gives a trailing empty line.
        /// </summary>
        private static string[] Lines(string text)
        {
            string normalized = (text ?? string.Empty)
                .Replace("\r\n", "\n", StringComparison.Ordinal).Replace('\r', '\n');
            return normalized.Length == 0 ? new[] { string.Empty }
                : normalized.Split('\n');
        }
    }
}
