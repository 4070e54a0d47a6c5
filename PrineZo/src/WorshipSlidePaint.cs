namespace PrineZo
{
    /// <summary>
    /// The single source of slide layout. The background, the readability mask, the lyric, its translation and the credit line are all drawn
    /// through this one class, so every surface that uses it gets the same picture from one <see cref="WorshipSlideLook"/>.
    ///
    /// <para>A typeface is chosen in <b>points</b> and turned into pixels from the real surface height, and the margins are fractions of the surface,
    /// so the same settings reproduce at any output size.</para>
    ///
    /// <para><see cref="SharedBodyPixels"/> returns the single size every slide of one song gets, <see cref="MeasureSlide"/> reports how a slide fits
    /// the design text box, and <see cref="FitToBox"/> repacks any slide that runs past the box at that size.</para>
    /// </summary>
    public static class WorshipSlidePaint
    {
        /// <summary>Draws one slide — the stored background, the readability mask and the lyric — into <paramref name="graphics"/>. An empty caption draws no translation and an empty credit no credit line, so a cover or a blank slide still paints.</summary>
        public static void Draw(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, string body, string caption, WorshipSlideLook look, System.Drawing.Image picture, float? bodyPixels = null, string credit = null, SongCreditStyle creditStyle = null)
        {
            if (graphics == null || bounds.Width < 2 || bounds.Height < 2)
            {
                return;
            }
            var style = look ?? WorshipSlideLook.Resolve();
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // A stored image covers the whole surface. The color fallback is only used when no
            // picture is passed.
            if (picture != null)
            {
                DrawCover(graphics, bounds, picture);
            }
            else
            {
                // A color background is an explicit choice; with no image stored the slide is otherwise the standard dark canvas.
                var fallback = style.BackgroundKind.Equals("color", System.StringComparison.OrdinalIgnoreCase)
                    ? WorshipSlideLook.ToColor(style.Background)
                    : System.Drawing.Color.FromArgb(17, 24, 39);
                using (var brush = new System.Drawing.SolidBrush(fallback))
                {
                    graphics.FillRectangle(brush, bounds);
                }
            }

            // The mask goes over the background and under the text, so it dims only the picture.
            DrawSlideMask(graphics, bounds, style);

            // Reserving the credit band before the box is measured keeps the lyric, the translation and the attribution apart.
            var credits = SongCreditStyle.Resolve(creditStyle);
            var band = CreditBand(bounds, credit, credits);
            // TextBoxOf needs the credit band, because a reserved band enlarges the bottom margin
            // the lyric box leaves.
            TextBoxOf(bounds, caption, style, band, out var textBox, out var chosen, out var floor);
            var shared = bodyPixels.GetValueOrDefault(chosen);
            // A shared size larger than this surface's own configured size is pulled back down,
            // and one below the readable floor is raised, so the clamp order lets the floor win
            // when the two disagree.
            if (shared > chosen) shared = chosen;     // A song never out-grows its own size
            if (shared < floor) shared = floor;
            var ink = WorshipSlideLook.ToColor(style.FontColor);

            // `Fit` remains the path for callers with no shared size; song slides arrive with the size SharedBodyPixels decided.
            using (var font = bodyPixels.HasValue ? Create(style.FontFamily, shared, style) : Fit(graphics, body ?? string.Empty, style, chosen, floor, textBox.Size))
            {
                DrawBlock(graphics, textBox, body ?? string.Empty, font, ink, style, bounds.Height);

                var translation = (caption ?? string.Empty).Trim();
                if (translation.Length > 0)
                {
                    // The translation sits under the lyric, smaller and in the same ink, and is fitted against the space below the
                    // lyric's own box rather than the whole slide, so it never overlaps the song line above it.
                    var gap = System.Math.Max(12, (int)System.Math.Round(bounds.Height * 0.08));
                    // The caption area ends half a gap above the credit band. For example, on a
                    // 1080 px slide with a 34 px band, the gap is 86 px and the caption ends 43 +
                    // 34 = 77 px above the bottom.
                    var captionTop = bounds.Bottom - gap / 2 - band;
                    var captionBox = new System.Drawing.Rectangle(textBox.X, textBox.Bottom, textBox.Width, System.Math.Max(8, captionTop - textBox.Bottom));
                    // The translation starts from 42% of the lyric size, but never goes below the
                    // readable floor. This is the same 0.42 ratio FitScript gives the caption in
                    // script.
                    var captionFloor = System.Math.Max(floor, chosen * 0.42f);
                    using (var secondary = Fit(graphics, translation, style, captionFloor, floor, captionBox.Size))
                    {
                        DrawBlock(graphics, captionBox, translation, secondary, ink, style, bounds.Height);
                    }
                }

                if (band > 0)
                {
                    DrawCredit(graphics, bounds, credit ?? string.Empty, credits, band);
                }
            }
        }

        /// <summary>
        /// Paints one mark beside the line at <paramref name="lineIndex"/> — the target a song-follow change points at while
        /// the same slide stays on screen. The geometry repeats the centring <see cref="DrawBlock"/> works out, so the mark sits on the line a
        /// viewer is already reading rather than adjacent to wherever the block happens to start.
        /// </summary>
        public static void DrawFollowMark(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, string body, string caption, WorshipSlideLook look, float? bodyPixels, string credit, SongCreditStyle creditStyle, int lineIndex)
        {
            if (graphics == null || lineIndex < 0 || bounds.Width < 2 || bounds.Height < 2)
            {
                return;
            }
            var style = look ?? WorshipSlideLook.Resolve();
            var credits = SongCreditStyle.Resolve(creditStyle);
            var band = CreditBand(bounds, credit, credits);
            TextBoxOf(bounds, caption, style, band, out var textBox, out var chosen, out var floor);
            var shared = bodyPixels.GetValueOrDefault(chosen);
            if (shared > chosen) shared = chosen;
            if (shared < floor) shared = floor;
            // The lines are taken from LyricFollow.Lines, so lineIndex has to count lines the same
            // way that method does.
            var lines = LyricFollow.Lines(body);
            if (lineIndex >= lines.Length)
            {
                return;
            }
            using (var font = bodyPixels.HasValue ? Create(style.FontFamily, shared, style) : Fit(graphics, body ?? string.Empty, style, chosen, floor, textBox.Size))
            {
                var lineHeight = font.Size * Spacing(style);
                var total = 0;
                var rows = new int[lines.Length];
                for (var i = 0; i < lines.Length; i++)
                {
                    // Each source line counts at least one row, because WrapLine returns one empty
                    // row for an empty line and DrawBlock advances past it the same way.
                    var wrapped = WrapLine(graphics, lines[i], font, textBox.Width).Count;
                    rows[i] = System.Math.Max(1, wrapped);
                    total += rows[i];
                }
                var blockHeight = lineHeight * total;
                // DrawBlock centres the whole block, so the top of this line is at the same offset it uses.
                var top = textBox.Y + System.Math.Max(0f, (textBox.Height - blockHeight) / 2f);
                for (var i = 0; i < lineIndex; i++)
                {
                    top += lineHeight * rows[i];
                }
                // The mark is 62% of the line height, held between 12 and 28 px. For example, a 40
                // px line gives 24.8 px, and a 100 px line is capped at 28.
                var mark = System.Math.Max(12f, System.Math.Min(28f, lineHeight * 0.62f));
                var marked = rows[lineIndex];
                // The mark is centred on the whole wrapped line, not its first row. For example,
                // with a 60 px line height, two rows and a 28 px mark, it sits 60 - 14 = 46 px
                // below the line's top.
                var y = top + lineHeight * marked / 2f - mark / 2f;
                var region = new System.Drawing.RectangleF(bounds.X + 6f, y, mark, mark);
                using (var fill = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 210, 63)))
                using (var edge = new System.Drawing.Pen(System.Drawing.Color.Black, 2f))
                {
                    graphics.FillEllipse(fill, region);
                    graphics.DrawEllipse(edge, region.X, region.Y, region.Width, region.Height);
                }
            }
        }

        /// <summary>
        /// The size of one slide's words: the chosen size, never below the floor. <see cref="Draw"/> with no <c>bodyPixels</c> uses this,
        /// while a song is laid out through <see cref="SharedBodyPixels"/>.
        /// </summary>
        private static System.Drawing.Font Fit(System.Drawing.Graphics graphics, string text, WorshipSlideLook style, float chosenPx, float floor, System.Drawing.Size box)
        {
            var px = chosenPx < floor ? floor : chosenPx;
            return Create(style.FontFamily, px, style);
        }

        /// <summary>
        /// The one size a song's slides all share: the configured size, never below the readable floor for the surface.
        /// </summary>
        public static float SharedBodyPixels(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Collections.Generic.IReadOnlyList<string> bodies, string caption, WorshipSlideLook look, string credit = null, SongCreditStyle creditStyle = null)
        {
            if (graphics == null || bounds.Width < 2 || bounds.Height < 2)
            {
                return 18f;
            }
            var style = look ?? WorshipSlideLook.Resolve();
            var band = CreditBand(bounds, credit, SongCreditStyle.Resolve(creditStyle));
            TextBoxOf(bounds, caption, style, band, out _, out var chosen, out var floor);
            return floor < chosen ? chosen : floor;
        }

        /// <summary>
        /// The lyric's sizing in script: sets the words and the caption in pixels scaled from the 1920×1080 design, so a page uses the
        /// same point size as this renderer.
        /// </summary>
        public static string FitScript(double points, System.Collections.Generic.IReadOnlyList<string> slides)
        {
            var list = new System.Collections.Generic.List<string>();
            if (slides != null)
            {
                foreach (var slide in slides)
                {
                    var normalized = (slide ?? string.Empty).Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n');
                    // Slides that are empty or only whitespace are left out of the script's list.
                    // Newlines are normalized so the page gets '\n' only.
                    if (normalized.Trim().Length > 0)
                    {
                        list.Add(normalized);
                    }
                }
            }
            // The invariant culture guarantees a '.' decimal point in the script, whatever the
            // machine's locale.
            var size = (points > 0 ? points : WorshipSlideLook.AutomaticPoints(false)).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            // The JSON serializer quotes and escapes the slide text, so lyrics can be embedded in
            // the script literal.
            var json = System.Text.Json.JsonSerializer.Serialize(list);
            // 96 px per inch over 72 points per inch is the same conversion the renderer uses.
            var ppp = 96.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return "var points=" + size + ";var slides=" + json + ";"
                + "function fit(){var el=document.getElementById('words');if(!el)return;var w=window.innerWidth||1920,h=window.innerHeight||1080,scale=Math.min(w/1920,h/1080);"
                + "var px=Math.max(8*scale,points*" + ppp + "/72*scale);"
                + "var floor=Math.max(4,(h<140?8:18)*scale);"
                + "var holder=document.createElement('div');holder.style.cssText='position:absolute;visibility:hidden;left:8%;right:8%;top:8%;bottom:16%;white-space:pre-wrap;text-align:center;';"
                + "var cs=getComputedStyle(el);holder.style.fontFamily=cs.fontFamily;holder.style.fontWeight=cs.fontWeight;holder.style.letterSpacing=cs.letterSpacing;holder.style.padding=cs.padding;"
                + "if(parseFloat(cs.width)>0){holder.style.width=cs.width;}holder.style.lineHeight='1.25';document.body.appendChild(holder);"
                + "var chosen=px;"
                + "holder.remove();el.style.fontSize=chosen+'px';el.style.lineHeight='1.25';"
                + "var cap=document.getElementById('cap');if(cap)cap.style.fontSize=Math.max(floor,chosen*0.42)+'px';}";
        }

        /// <summary>The text box for a 1920×1080 design surface, which is what the slide editor reports a fit against. A Bible verse has a reference caption and no credit band.</summary>
        public static System.Drawing.Rectangle DesignTextBox(bool scripture)
        {
            var design = new System.Drawing.Rectangle(0, 0, 1920, 1080);
            // A fresh look with the automatic points for the slide kind stands in for the design.
            // DesignTextBox then depends only on the scripture flag.
            var look = new WorshipSlideLook { FontPoints = WorshipSlideLook.AutomaticPoints(scripture) };
            var caption = scripture ? "Reference" : string.Empty;
            // A placeholder credit reserves a song's credit band, so that songs are measured in a
            // shorter box than verses.
            var credit = scripture ? string.Empty : "CCLI";
            var band = CreditBand(design, credit, scripture ? null : SongCreditStyle.Resolve(null));
            TextBoxOf(design, caption, look, band, out var textBox, out _, out _);
            return textBox;
        }

        private static void TextBoxOf(System.Drawing.Rectangle bounds, string caption, WorshipSlideLook style, int creditBand, out System.Drawing.Rectangle textBox, out float chosen, out float floor)
        {
            var margin = System.Math.Max(0, (int)System.Math.Round(bounds.Width * 0.08));
            var pad = System.Math.Max(0, (int)System.Math.Round(bounds.Height * 0.08));
            // When a credit band is reserved, the bottom margin grows from 16% to 22% of the
            // height. This is the same 22% limit CreditBand allows.
            var credit = creditBand > 0 ? 0.22 : 0.16;
            var bottom = System.Math.Max(0, (int)System.Math.Round(bounds.Height * credit));
            var captionText = (caption ?? string.Empty).Trim();
            // The caption's reserved height is removed from the lyric box. The caption is later
            // fitted into the space below that box.
            var captionHeight = captionText.Length == 0 ? 0 : System.Math.Max(18, (int)System.Math.Round(bounds.Height * 0.08));
            // Each side is at least 8 px, so a tiny surface still yields a box that DrawBlock and
            // WrapLine can work with.
            textBox = new System.Drawing.Rectangle(bounds.X + margin, bounds.Y + pad, System.Math.Max(8, bounds.Width - margin * 2), System.Math.Max(8, bounds.Height - pad - bottom - captionHeight));
            var configured = style.FontPoints > 0 ? style.FontPoints : WorshipSlideLook.AutomaticPoints(false);
            // The size comes from the surface height rather than from the screen's DPI. The same
            // point setting therefore scales with the output.
            chosen = WorshipSlideLook.PixelsForPoints(configured, bounds.Height, 96f);
            floor = WorshipSlideLook.MinimumPixels(bounds.Height);
        }

        /// <summary>
        /// The band, in surface pixels, a bottom line occupies. It returns 0 when there is nothing to show or when it would take more than 22%
        /// of the surface, so a long attribution can never push the song line off the projector or stop fitting.
        /// </summary>
        public static int CreditBand(System.Drawing.Rectangle bounds, string credit, SongCreditStyle style)
        {
            if (string.IsNullOrWhiteSpace(credit) || bounds.Height < 2)
            {
                return 0;
            }
            var rows = 1;
            foreach (var character in credit)
            {
                // Only '\n' counts as a row break, so a "\r\n" credit still counts one row per
                // line.
                if (character == '\n')
                {
                    rows++;
                }
            }
            var points = CreditPoints(bounds.Height, style);
            var pixels = points * 96f / 72f;
            const float LineAllowance = 1.35f;
            // For example, 12 pt on a 1080 px surface is 16 px. Times 1.35 for one row that is
            // 21.6, rounded up to 22, plus max(4, 12) gives 34 px.
            var band = (int)System.Math.Ceiling(pixels * LineAllowance * rows) + System.Math.Max(4, bounds.Height / 90);
            // A band over 22% of the height is dropped entirely rather than clipped. Draw then
            // also skips the credit, and TextBoxOf goes back to the 16% bottom margin.
            return band > bounds.Height * 0.22f ? 0 : band;
        }

        private static float CreditPoints(int height, SongCreditStyle style)
        {
            var resolved = SongCreditStyle.Resolve(style);
            var points = resolved.Points;
            // A surface shorter than 1080 pixels would otherwise show the size chosen in points larger than the projector does.
            // Scaling against the design height keeps the two in agreement.
            if (height > 0 && height < 1080)
            {
                // For example, 12 pt on a 540 px preview becomes 6 pt. Surfaces of 1080 px and
                // taller keep the chosen size unchanged.
                points *= height / 1080d;
            }
            // The clamp to 5 to 300 points holds after scaling, so a very small surface still gets
            // a legible minimum.
            return (float)System.Math.Max(5.0, System.Math.Min(points, 300.0));
        }

        private static void DrawCredit(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, string credit, SongCreditStyle style, int band)
        {
            var points = CreditPoints(bounds.Height, style);
            using (var font = CreatePoints(style.FontFamily, points, style.Bold > 0))
            {
                var box = new System.Drawing.RectangleF(bounds.X + 8, bounds.Bottom - band, System.Math.Max(8, bounds.Width - 16), band);
                using (var format = new System.Drawing.StringFormat
                {
                    Alignment = System.Drawing.StringAlignment.Center,
                    LineAlignment = System.Drawing.StringAlignment.Center,
                    Trimming = System.Drawing.StringTrimming.EllipsisCharacter
                })
                {
                    var ink = WorshipSlideLook.ToColor(style.Color);
                    // An outlined credit handles its own shadow inside DrawCreditEdge, so it
                    // returns before the plain-shadow path.
                    if (style.Outline > 0)
                    {
                        DrawCreditEdge(graphics, credit, font, ink, style.Shadow > 0, box, format, bounds.Height);
                        return;
                    }
                    if (style.Shadow > 0)
                    {
                        using (var shade = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(180, 0, 0, 0)))
                        {
                            graphics.DrawString(credit, font, shade, new System.Drawing.RectangleF(box.X + 1, box.Y + 1, box.Width, box.Height), format);
                        }
                    }
                    using (var brush = new System.Drawing.SolidBrush(ink))
                    {
                        graphics.DrawString(credit, font, brush, box, format);
                    }
                }
            }
        }

        /// <summary>An outline path the renderer cannot build raises, which would take the whole slide down with it, so an unbuildable credit falls back to its plain ink instead.</summary>
        private static void DrawCreditEdge(System.Drawing.Graphics graphics, string credit, System.Drawing.Font font, System.Drawing.Color inkColor, bool shadow, System.Drawing.RectangleF box, System.Drawing.StringFormat format, int surfaceHeight)
        {
            using (var path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                var emPx = System.Math.Max(1f, font.SizeInPoints * graphics.DpiY / 72f);
                try
                {
                    path.AddString(credit, font.FontFamily, (int)font.Style, emPx, box, format);
                }
                catch (System.ArgumentException)
                {
                    using (var brush = new System.Drawing.SolidBrush(inkColor))
                    {
                        graphics.DrawString(credit, font, brush, box, format);
                    }
                    return;
                }
                if (shadow)
                {
                    using (var shaded = (System.Drawing.Drawing2D.GraphicsPath)path.Clone())
                    using (var offset = new System.Drawing.Drawing2D.Matrix())
                    {
                        offset.Translate(1f, 1f);
                        shaded.Transform(offset);
                        using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(170, 0, 0, 0)))
                        {
                            graphics.FillPath(brush, shaded);
                        }
                    }
                }
                var width = 2f;
                if (surfaceHeight > 0 && surfaceHeight < 1080)
                {
                    // The outline width scales with surfaces shorter than 1080 px, but never drops
                    // below 1 px. For example, 540 px gives 1 px.
                    width = System.Math.Max(1f, width * surfaceHeight / 1080f);
                }
                using (var stroke = new System.Drawing.Pen(System.Drawing.Color.Black, width) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round })
                {
                    graphics.DrawPath(stroke, path);
                    using (var brush = new System.Drawing.SolidBrush(inkColor))
                    {
                        graphics.FillPath(brush, path);
                    }
                }
            }
        }

        /// <summary>
        /// How one slide fits the 1920×1080 design text box at its configured size: the visual rows the words wrap to and the line height in pixels.
        /// </summary>
        public static SlideFit MeasureSlide(System.Drawing.Graphics graphics, string body, WorshipSlideLook look, bool scripture)
        {
            if (graphics == null)
            {
                return new SlideFit();
            }
            using (var font = OpenMeasure(graphics, look, scripture, out var box, out var lineHeight, out var pixels, out _))
            {
                var rows = VisualRows(graphics, body, font, box.Width);
                return new SlideFit { Rows = rows, LineHeight = lineHeight, BoxHeight = box.Height, BoxWidth = box.Width, Pixels = pixels };
            }
        }

        /// <summary>
        /// Repacks any slide whose wrapped rows run past the design text box at the configured size. Only whole lines move between slides, and a
        /// line longer than the box is split across slides on its own visual rows. It never changes what a slide says, only how many slides it takes.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyList<WorshipSlidePage> FitToBox(System.Collections.Generic.IReadOnlyList<WorshipSlidePage> pages, WorshipSlideLook look, bool scripture)
        {
            if (pages == null || pages.Count == 0)
            {
                return System.Array.Empty<WorshipSlidePage>();
            }
            // A small bitmap gives a Graphics just for measuring. Text widths depend on the font
            // and the hint, not on the bitmap's size.
            using (var bitmap = new System.Drawing.Bitmap(8, 8))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                using (var font = OpenMeasure(graphics, look, scripture, out var box, out var lineHeight, out _, out var maxRows))
                {
                    var fitted = new System.Collections.Generic.List<WorshipSlidePage>(pages.Count);
                    foreach (var page in pages)
                    {
                        if (page == null)
                        {
                            continue;
                        }
                        var rows = VisualRows(graphics, page.Body, font, box.Width);
                        // A slide with no rows, or one that fits within the one-pixel slack, is
                        // passed through as the same object. Only an overflowing slide is rebuilt.
                        if (rows == 0 || lineHeight * rows <= box.Height + 1)
                        {
                            fitted.Add(page);
                            continue;
                        }
                        fitted.AddRange(Repack(graphics, page, font, box.Width, maxRows));
                    }
                    return fitted;
                }
            }
        }

        /// <summary>The visual rows one line wraps to; a word wider than the box is broken across rows.</summary>
        private static System.Collections.Generic.List<string> WrapLine(System.Drawing.Graphics graphics, string line, System.Drawing.Font font, int width)
        {
            var rows = new System.Collections.Generic.List<string>();
            var text = line ?? string.Empty;
            if (text.Length == 0)
            {
                rows.Add(string.Empty);
                return rows;
            }

            // Splitting on single spaces keeps runs of spaces as empty words. Those are joined
            // back in, so the spacing inside a row survives.
            var words = text.Split(' ');
            var current = string.Empty;
            foreach (var word in words)
            {
                // A word wider than the box closes the current row first, so a broken word always
                // starts on a fresh row.
                var wide = word.Length > 0 && !Fits(graphics, word, font, width);
                if (wide)
                {
                    if (current.Length > 0)
                    {
                        rows.Add(current);
                        current = string.Empty;
                    }
                    PlaceWide(rows, ref current, word, graphics, font, width);
                    continue;
                }
                var candidate = current.Length == 0 ? word : current + " " + word;
                // The first word of a row is always accepted. A word that is wider than the box
                // was already handled above.
                if (current.Length == 0 || Fits(graphics, candidate, font, width))
                {
                    current = candidate;
                }
                else
                {
                    rows.Add(current);
                    current = word;
                }
            }
            if (current.Length > 0)
            {
                rows.Add(current);
            }
            return rows;
        }

        private static int VisualRows(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, int width)
        {
            var rows = 0;
            foreach (var line in SplitLines(text))
            {
                rows += WrapLine(graphics, line, font, width).Count;
            }
            return rows;
        }

        private static void PlaceWide(System.Collections.Generic.List<string> rows, ref string current, string word, System.Drawing.Graphics graphics, System.Drawing.Font font, int width)
        {
            var remaining = word;
            // Each pass peels off the longest prefix that fits as its own row. Whatever is left,
            // which fits, becomes the current row so that following words can join it.
            while (remaining.Length > 0 && !Fits(graphics, remaining, font, width))
            {
                var taken = LongestPrefix(graphics, remaining, font, width);
                // Taking at least one character means a box too narrow for even one glyph still
                // shrinks the word on every pass. Without it the loop would never end.
                if (taken < 1) taken = 1;
                // If the prefix search claims the whole remainder, the loop stops instead of
                // adding an empty tail row.
                if (taken >= remaining.Length) break;
                rows.Add(remaining.Substring(0, taken));
                remaining = remaining.Substring(taken);
            }
            current = remaining;
        }

        private static int LongestPrefix(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, int width)
        {
            // The search never tests the full length: the caller already knows the whole text does
            // not fit. It returns 0 when not even one character fits.
            int low = 1, high = text.Length - 1, best = 0;
            while (low <= high)
            {
                var mid = (low + high) / 2;
                if (Fits(graphics, text.Substring(0, mid), font, width)) { best = mid; low = mid + 1; }
                else high = mid - 1;
            }
            return best;
        }

        private static System.Drawing.Font OpenMeasure(System.Drawing.Graphics graphics, WorshipSlideLook look, bool scripture, out System.Drawing.Rectangle box, out float lineHeight, out float pixels, out int maxRows)
        {
            // Measuring uses the same rendering hint as Draw. Otherwise the wrap widths could
            // differ from what is painted.
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // The scripture flag picks which defaults apply when no look is given. Zero points or
            // zero spacing are normalized the same way.
            var style = look ?? WorshipSlideLook.Resolve(null, null, scripture);
            var normalized = new WorshipSlideLook
            {
                FontFamily = style.FontFamily,
                FontPoints = style.FontPoints > 0 ? style.FontPoints : WorshipSlideLook.AutomaticPoints(scripture),
                LineSpacing = style.LineSpacing > 0 ? style.LineSpacing : 1.25,
                Bold = style.Bold
            };
            box = DesignTextBox(scripture);
            const float DesignHeight = 1080f;
            pixels = WorshipSlideLook.PixelsForPoints(normalized.FontPoints, DesignHeight, 96f);
            var floor = WorshipSlideLook.MinimumPixels(DesignHeight);
            // The measurement uses the same floor the renderer applies at 1080 px, so a fit
            // reported here matches what is drawn.
            if (pixels < floor) pixels = floor;
            // The line height is at least 1 px, which keeps the maxRows division and the row
            // arithmetic away from zero.
            lineHeight = System.Math.Max(1f, pixels * Spacing(normalized));
            // The +1 matches the one-pixel slack FitToBox allows, so a box that is a hair short of
            // a whole row still counts that row. For example, (539 + 1) / 90 gives 6 rows.
            maxRows = System.Math.Max(1, (int)System.Math.Floor((box.Height + 1f) / lineHeight));
            return Create(normalized.FontFamily, pixels, normalized);
        }

        private static System.Collections.Generic.List<WorshipSlidePage> Repack(System.Drawing.Graphics graphics, WorshipSlidePage page, System.Drawing.Font font, int width, int maxRows)
        {
            var pages = new System.Collections.Generic.List<WorshipSlidePage>();
            var packed = new System.Collections.Generic.List<string>();
            var rows = 0;
            foreach (var raw in SplitLines(page.Body))
            {
                // Lines are trimmed and blank lines are dropped here, so repacked slides lose
                // stanza spacing and the leading or trailing spaces of each line.
                var line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                var wrapped = WrapLine(graphics, line, font, width);
                var logicalRows = System.Math.Max(1, wrapped.Count);
                // A single line that wraps past a whole slide first flushes what has been packed,
                // then goes out in chunks of maxRows visual rows. Those chunks are the wrapped
                // rows joined with newlines, so the row breaks become hard line breaks.
                if (logicalRows > maxRows)
                {
                    FlushPacked(pages, page.Section, packed);
                    packed.Clear();
                    rows = 0;
                    for (var start = 0; start < wrapped.Count; start += maxRows)
                    {
                        var piece = new System.Collections.Generic.List<string>(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(wrapped, start), maxRows));
                        if (piece.Count > 0)
                        {
                            pages.Add(new WorshipSlidePage { Section = page.Section, Body = string.Join("\n", piece) });
                        }
                    }
                    continue;
                }
                // The rows > 0 test lets a line open an empty slide even when it alone fills it,
                // so the loop always makes progress and never emits an empty slide.
                if (rows > 0 && rows + logicalRows > maxRows)
                {
                    FlushPacked(pages, page.Section, packed);
                    packed.Clear();
                    rows = 0;
                }
                packed.Add(line);
                rows += logicalRows;
            }
            FlushPacked(pages, page.Section, packed);
            return pages;
        }

        private static void FlushPacked(System.Collections.Generic.List<WorshipSlidePage> pages, string section, System.Collections.Generic.List<string> lines)
        {
            if (lines.Count == 0)
            {
                return;
            }
            pages.Add(new WorshipSlidePage { Section = section, Body = string.Join("\n", lines) });
            // The list is cleared here as well as by the callers. Every path that flushes
            // therefore starts the next slide empty.
            lines.Clear();
        }

        private static bool Fits(System.Drawing.Graphics graphics, string text, System.Drawing.Font font, int width)
        {
            // Empty text and a degenerate width both count as fitting, so callers never loop
            // trying to break either one.
            if (text.Length == 0 || width < 2)
            {
                return true;
            }
            // The one-pixel slack absorbs rounding in the GDI+ measurement, so a row measured
            // right at the box width is not pushed onto a new row.
            return graphics.MeasureString(text, font).Width <= width + 1f;
        }

        private static void DrawBlock(System.Drawing.Graphics graphics, System.Drawing.Rectangle box, string text, System.Drawing.Font font, System.Drawing.Color color, WorshipSlideLook style, int surfaceHeight)
        {
            var lines = SplitLines(text);
            if (lines.Length == 0 || box.Width < 2 || box.Height < 2)
            {
                return;
            }
            var spacing = Spacing(style);
            var lineHeight = font.Size * spacing;
            var rows = new System.Collections.Generic.List<string>();
            foreach (var line in lines)
            {
                rows.AddRange(WrapLine(graphics, line, font, box.Width));
            }
            var used = lineHeight * rows.Count;
            // A block taller than its box starts at the box top and runs past the bottom, rather
            // than being centred upward off the slide.
            var top = box.Y + System.Math.Max(0f, (box.Height - used) / 2f);
            foreach (var row in rows)
            {
                var rect = new System.Drawing.RectangleF(box.X, top, box.Width, lineHeight);
                // Empty rows still take up a line's height, which keeps blank lines inside a
                // stanza.
                if (row.Length > 0)
                {
                    DrawLine(graphics, row, font, color, style, rect, surfaceHeight);
                }
                top += lineHeight;
            }
        }

        /// <summary>Dims the stored background by the configured percentage; zero draws nothing.</summary>
        private static void DrawSlideMask(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, WorshipSlideLook style)
        {
            var percent = style.Mask;
            if (percent <= 0 || bounds.Width < 1 || bounds.Height < 1)
            {
                return;
            }
            // Values above 100 are capped here, so the alpha value passed to Color.FromArgb stays
            // within 0 to 255.
            if (percent > 100) percent = 100;
            // Rounds the percentage to the nearest alpha step. For example, 50% gives (12750 + 50)
            // / 100 = 128, and 100% gives 255.
            var alpha = (percent * 255 + 50) / 100;
            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(alpha, 0, 0, 0)))
            {
                graphics.FillRectangle(brush, bounds);
            }
        }

        /// <summary>Horizontal placement for one visual row, so a multi-row song block can honor alignment without breaking into one-per-row.</summary>
        public static float LineOrigin(float boxX, float boxWidth, float inkWidth, System.Drawing.StringAlignment align)
        {
            // Far aligns the row's ink to the right edge of the box, and Center splits the
            // leftover width evenly. Anything else starts at the box's left edge.
            if (align == System.Drawing.StringAlignment.Far) return boxX + boxWidth - inkWidth;
            if (align == System.Drawing.StringAlignment.Center) return boxX + (boxWidth - inkWidth) / 2f;
            return boxX;
        }

        private static System.Drawing.StringFormat Typographic()
        {
            var format = (System.Drawing.StringFormat)System.Drawing.StringFormat.GenericTypographic.Clone();
            // Trailing spaces count toward a row's width, and the layout engine neither wraps nor clips a row: the fit above already
            // decided every visual row.
            format.FormatFlags |= System.Drawing.StringFormatFlags.NoClip | System.Drawing.StringFormatFlags.NoWrap | System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
            format.Trimming = System.Drawing.StringTrimming.None;
            format.Alignment = System.Drawing.StringAlignment.Near;
            format.LineAlignment = System.Drawing.StringAlignment.Near;
            format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            return format;
        }

        /// <summary>
        /// One visual row, placed by hand at its aligned origin inside <paramref name="box"/> instead of by the layout engine, so the row sits
        /// exactly where it was measured with <see cref="Typographic"/>'s rules.
        /// </summary>
        private static void DrawLine(System.Drawing.Graphics graphics, string line, System.Drawing.Font font, System.Drawing.Color color, WorshipSlideLook style, System.Drawing.RectangleF box, int surfaceHeight)
        {
            using (var format = Typographic())
            {
                // The 8192 layout width is wide enough that the measured row is never constrained
                // by it.
                var measured = graphics.MeasureString(line, font, 8192, format).Width;
                var ink = System.Math.Max(1f, measured);
                var x = LineOrigin(box.X, box.Width, ink, style.WordAlign());
                // The extra 8 px keeps the last glyph's overhang from being cut at the edge of the
                // drawing area.
                var area = new System.Drawing.RectangleF(x, box.Y, ink + 8f, box.Height);

                var shadow = style.Shadow != 0;
                var outline = style.Outline > 0;
                if (!outline)
                {
                    if (shadow)
                    {
                        using (var shade = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(WorshipSlideLook.ShadowInkAlpha(false), 0, 0, 0)))
                        {
                            var offset = 2f;
                            graphics.DrawString(line, font, shade, new System.Drawing.RectangleF(area.X + offset, area.Y + offset, area.Width, area.Height), format);
                        }
                    }
                    using (var brush = new System.Drawing.SolidBrush(color))
                    {
                        graphics.DrawString(line, font, brush, area, format);
                    }
                    return;
                }
                using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    var emPx = System.Math.Max(1f, font.Size);
                    try
                    {
                        // The path uses the font size in pixels as its em size, so the outlined
                        // text matches the plain text drawn with the same font.
                        path.AddString(line, font.FontFamily, (int)font.Style, emPx, new System.Drawing.PointF(x, box.Y), format);
                    }
                    catch (System.ArgumentException)
                    {
                        using (var brush = new System.Drawing.SolidBrush(color))
                        {
                            graphics.DrawString(line, font, brush, area, format);
                        }
                        return;
                    }

                    // The shadow is filled first, then the stroke, then the fill. The fill goes on
                    // top so the outline only shows outside the letters.
                    if (shadow)
                    {
                        using (var shaded = (System.Drawing.Drawing2D.GraphicsPath)path.Clone())
                        using (var offset = new System.Drawing.Drawing2D.Matrix())
                        {
                            var lift = 2f;
                            offset.Translate(lift, lift);
                            shaded.Transform(offset);
                            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(WorshipSlideLook.ShadowInkAlpha(true), 0, 0, 0)))
                            {
                                graphics.FillPath(brush, shaded);
                            }
                        }
                    }

                    var width = (float)WorshipSlideLook.OutlinePixels(style.OutlineWidth, surfaceHeight);
                    using (var stroke = new System.Drawing.Pen(WorshipSlideLook.ToColor(style.OutlineColor), width) { LineJoin = System.Drawing.Drawing2D.LineJoin.Round })
                    {
                        graphics.DrawPath(stroke, path);
                        using (var fill = new System.Drawing.SolidBrush(color))
                        {
                            graphics.FillPath(fill, path);
                        }
                    }
                }
            }
        }

        private static float Spacing(WorshipSlideLook style)
        {
            // The spacing is held between 0.8 and 3.0. Zero or a negative value means the default
            // of 1.25.
            var spacing = style.LineSpacing > 0 ? style.LineSpacing : 1.25;
            if (spacing < 0.8) spacing = 0.8;
            if (spacing > 3.0) spacing = 3.0;
            return (float)spacing;
        }

        private static string[] SplitLines(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n", System.StringComparison.Ordinal).Replace('\r', '\n').Split('\n');
        }

        private static System.Drawing.Font Create(string family, float px, WorshipSlideLook style)
        {
            // Pixel fonts are never smaller than 6 px, whatever size is asked for.
            var size = System.Math.Max(6f, px);
            var fontStyle = style.LyricFontStyle();
            try
            {
                // An unknown family name makes the Font constructor throw ArgumentException. The
                // catch falls back to the generic sans-serif family.
                return new System.Drawing.Font(string.IsNullOrWhiteSpace(family) ? "Segoe UI Semibold" : family, size, fontStyle, System.Drawing.GraphicsUnit.Pixel);
            }
            catch (System.ArgumentException)
            {
                return new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, size, fontStyle, System.Drawing.GraphicsUnit.Pixel);
            }
        }

        /// <summary>A font in points rather than pixels, because the credit is the size an administrator chose and it has to come through the surface scale as they set it.</summary>
        private static System.Drawing.Font CreatePoints(string family, float points, bool bold)
        {
            var size = System.Math.Max(5f, points);
            var style = bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
            try
            {
                return new System.Drawing.Font(string.IsNullOrWhiteSpace(family) ? "Segoe UI" : family, size, style, System.Drawing.GraphicsUnit.Point);
            }
            catch (System.ArgumentException)
            {
                return new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, size, style, System.Drawing.GraphicsUnit.Point);
            }
        }

        private static void DrawCover(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Drawing.Image picture)
        {
            if (picture.Width < 1 || picture.Height < 1)
            {
                return;
            }
            // Taking the larger of the two ratios fills the whole surface, and the overflow is
            // centred and clipped. For example, a 1000×1000 image on a 1920×1080 surface scales by
            // 1.92 to 1920×1920, then is cropped top and bottom.
            var scale = System.Math.Max((float)bounds.Width / picture.Width, (float)bounds.Height / picture.Height);
            var width = System.Math.Max(1, (int)System.Math.Ceiling(picture.Width * scale));
            var height = System.Math.Max(1, (int)System.Math.Ceiling(picture.Height * scale));
            var target = new System.Drawing.Rectangle(bounds.X + (bounds.Width - width) / 2, bounds.Y + (bounds.Height - height) / 2, width, height);
            // The clip keeps the enlarged image inside the slide bounds. ResetClip then clears it,
            // so later drawing is not confined.
            graphics.SetClip(bounds);
            graphics.DrawImage(picture, target);
            graphics.ResetClip();
        }
    }
}
