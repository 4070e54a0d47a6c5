using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using A = DocumentFormat.OpenXml.Drawing;

namespace PrineZo
{
    /// <summary>
    /// One paragraph of a sermon point slide body. Sizes and margins are in points.
    /// </summary>
    public sealed class SermonSlideParagraph
    {
        public string Text { get; init; } = string.Empty;
        /// <summary>
        /// Level 1 is a point heading and 2 a minor bullet. See MajorLevel and MinorLevel.
        /// </summary>
        public int Level { get; init; } = 1;
        public bool Bullet { get; init; }
        public char BulletCharacter { get; init; }
        public float FirstMargin { get; init; }
        public float LeftMargin { get; init; }
        public float FontSize { get; init; }
        public bool Bold { get; init; }
        public float SpaceBefore { get; init; }
        public float SpaceAfter { get; init; }
        /// <summary>
        /// Line spacing as a multiple of the font size; 1.2 at 30 pt gives 36 pt lines.
        /// </summary>
        public float LineSpacing { get; init; } = SermonPointSlide.LineHeightFactor;
        /// <summary>
        /// One more than the zero-based index of the verse reference in Text; 0 means no verse.
        /// VerseLength counts its characters.
        /// </summary>
        public int VerseStart { get; init; }
        public int VerseLength { get; init; }
        public float VerseSize { get; init; } = SermonPointSlide.VerseFontSize;
    }

    /// <summary>
    /// One body frame of a sermon point slide. A point may need more than one
    /// frame when its minors will not all fit; continuation frames repeat the
    /// point heading with a continued marker. TextHeight is the measured height
    /// of the text, in points.
    /// </summary>
    public sealed class SermonPointFrame
    {
        public IReadOnlyList<SermonSlideParagraph> Paragraphs { get; init; } = Array.Empty<SermonSlideParagraph>();
        public float BodyFontSize { get; init; } = SermonPointSlide.MinorFontSize;
        public bool Continuation { get; init; }
        /// <summary>
        /// Sum of ParagraphHeight over the paragraphs, using the body width the frame was planned
        /// for.
        /// </summary>
        public float TextHeight { get; init; }
    }

    /// <summary>
    /// Layout for a sermon point slide. All measurements are in points.
    /// The body is never autofitted.
    /// </summary>
    public static class SermonPointSlide
    {
        public const int MajorLevel = 1;
        public const int MinorLevel = 2;
        public const float MajorFirstMargin = 0f;      // ruler position 0"
        public const float MajorLeftMargin = 54f;      // ruler position 0.75"
        public const float MinorFirstMargin = 18f;     // bullet indent
        public const float MinorLeftMargin = 42f;      // text indent
        public const float MajorFontSize = 32f;
        public const float MinorFontSize = 30f;
        public const float VerseFontSize = 32f;
        public const string BodyFontName = "Calibri";
        public const string ContinuationMark = "(cont.)";
        /// <summary>
        /// Taken off the usable height in ContentHeight so text stops short of the body's bottom
        /// edge.
        /// </summary>
        public const float BottomSafetyMargin = 18f;   // 0.25"

        // Default body placeholder size and its insets.
        public const float WidescreenBodyWidth = 828f;
        /// <summary>
        /// Usable height is 342.625 − 3.6 − 3.6 − 18 = 317.425 pt. See ContentHeight.
        /// </summary>
        public const float WidescreenBodyHeight = 342.625f;
        public const float BodyInsetLeft = 7.2f;
        public const float BodyInsetRight = 7.2f;
        public const float BodyInsetTop = 3.6f;
        public const float BodyInsetBottom = 3.6f;
        public const float SingleSpacing = 1f;
        // Stored spacing is a multiple of the font size.
        public const float LineHeightFactor = 1.2f;

        /// <summary>
        /// Paragraphs for one point: the numbered heading in bold, with the verse
        /// reference after it, then one bulleted paragraph per non-empty minor.
        /// A continuation heading ends with the continued marker.
        /// </summary>
        public static IReadOnlyList<SermonSlideParagraph> Build(int number, string point,
            string verse, IReadOnlyList<string> minors, bool leadingSpace, bool continuation = false)
        {
            var paragraphs = new List<SermonSlideParagraph>();
            string heading = PrintedListText.StripLeadingMarker(point);
            if (continuation)
                heading = heading.Length == 0 ? ContinuationMark : heading + " " + ContinuationMark;

            string verseLine = VerseOnThePointLine(verse);
            string majorText = number.ToString(CultureInfo.InvariantCulture) + ". " + heading;
            int verseStart = 0, verseLength = 0;
            if (verseLine.Length > 0)
            {
                majorText += " ";
                // VerseStart is stored as one past the zero-based index. For "3. Grace " (length
                // 9), the verse starts at index 9 and VerseStart is 10.
                verseStart = majorText.Length + 1;
                verseLength = verseLine.Length;
                majorText += verseLine;
            }

            paragraphs.Add(new SermonSlideParagraph
            {
                Text = majorText,
                Level = MajorLevel,
                Bullet = false,
                FirstMargin = MajorFirstMargin,
                LeftMargin = MajorLeftMargin,
                FontSize = MajorFontSize,
                Bold = true,
                SpaceBefore = leadingSpace ? 18f : 0f,
                SpaceAfter = 0f,
                LineSpacing = LineHeightFactor,
                VerseStart = verseStart,
                VerseLength = verseLength,
                VerseSize = VerseFontSize
            });

            if (minors != null)
            {
                foreach (string minor in minors)
                {
                    string text = PrintedListText.StripLeadingMarker(minor);
                    // Minors that are empty after their printed marker is stripped add no
                    // paragraph.
                    if (text.Length == 0) continue;
                    paragraphs.Add(new SermonSlideParagraph
                    {
                        Text = text,
                        Level = MinorLevel,
                        Bullet = true,
                        BulletCharacter = '•',
                        FirstMargin = MinorFirstMargin,
                        LeftMargin = MinorLeftMargin,
                        FontSize = MinorFontSize,
                        SpaceBefore = 0f,
                        SpaceAfter = 0f,
                        LineSpacing = LineHeightFactor
                    });
                }
            }
            return paragraphs;
        }

        /// <summary>
        /// The body text of a frame, one paragraph per line, separated by
        /// carriage returns as PowerPoint stores them.
        /// </summary>
        public static string PowerPointText(IReadOnlyList<SermonSlideParagraph> paragraphs)
        {
            if (paragraphs == null || paragraphs.Count == 0) return string.Empty;
            var lines = new string[paragraphs.Count];
            for (int i = 0; i < paragraphs.Count; i++)
                lines[i] = paragraphs[i].Text ?? string.Empty;
            // Paragraphs are joined by a lone carriage return with none trailing. An empty or null
            // list gives an empty string.
            return string.Join("\r", lines);
        }

        /// <summary>
        /// Spoken words for a major slide. Reads from the parsed fields when
        /// they are filled, otherwise drops the printed number from the heading.
        /// </summary>
        public static string PointWords(SermonSlidePlan plan)
        {
            if (plan == null) return string.Empty;
            // Parsed point text takes precedence over the heading, even when the heading differs.
            if (!string.IsNullOrWhiteSpace(plan.PointText))
                return plan.PointText.Trim();
            return WithoutLeadingNumber(plan.Heading);
        }

        /// <summary>
        /// Minor bullet items with editor line breaks collapsed to one space.
        /// </summary>
        public static IReadOnlyList<string> PointBullets(SermonSlidePlan plan)
        {
            if (plan?.PointMinors == null) return Array.Empty<string>();
            var bullets = new List<string>();
            foreach (string raw in plan.PointMinors)
            {
                string minor = WrappingBullet(raw);
                if (minor.Length > 0) bullets.Add(minor);
            }
            return bullets;
        }

        /// <summary>
        /// CRLF, CR and LF all split lines. Blank lines are dropped and the rest joined by single
        /// spaces, so " a\r\n\r\nb " becomes "a b".
        /// </summary>
        private static string WrappingBullet(string text)
        {
            string normalized = (text ?? string.Empty)
                .Replace("\r\n", "\n", StringComparison.Ordinal)
                .Replace('\r', '\n');
            var parts = new List<string>();
            foreach (string part in normalized.Split('\n'))
            {
                string trimmed = part.Trim();
                if (trimmed.Length > 0) parts.Add(trimmed);
            }
            return string.Join(" ", parts);
        }

        /// <summary>
        /// Only a digit run followed directly by a period is removed, with the spaces after it.
        /// "12. Faith" gives "Faith", while "12 Faith" and "12." come back unchanged.
        /// </summary>
        private static string WithoutLeadingNumber(string heading)
        {
            string trimmed = (heading ?? string.Empty).Trim();
            int i = 0;
            while (i < trimmed.Length && char.IsDigit(trimmed[i])) i++;
            if (i == 0 || i >= trimmed.Length || trimmed[i] != '.') return trimmed;
            i++;
            while (i < trimmed.Length && char.IsWhiteSpace(trimmed[i])) i++;
            return trimmed.Substring(i);
        }

        /// <summary>Verse reference for the point line: a bare number such as &quot;16&quot; becomes &quot;v. 16&quot;.</summary>
        private static string VerseOnThePointLine(string verse)
        {
            string trimmed = (verse ?? string.Empty).Trim();
            if (trimmed.Length == 0) return string.Empty;
            // A reference already carrying "v." or "vv" is used as typed.
            if (trimmed.Contains("v.", StringComparison.Ordinal)
                || trimmed.Contains("vv", StringComparison.Ordinal))
                return trimmed;
            // Only digits with spaces, commas and hyphen or dash separators get the "v. " prefix.
            // "16-18" becomes "v. 16-18", while "John 3:16" is left as is.
            if (!BareVerseNumber(trimmed)) return trimmed;
            return "v. " + trimmed;
        }

        private static bool BareVerseNumber(string text)
        {
            bool sawDigit = false;
            foreach (char c in text)
            {
                if (char.IsDigit(c)) { sawDigit = true; continue; }
                if (c is ' ' or ',' or '-' or '–' or '—') continue;
                return false;
            }
            // Separators alone, such as "-", do not count as a verse number.
            return sawDigit;
        }

        /// <summary>
        /// The point split over as many body frames as needed to fit the given
        /// body rectangle; continuation frames repeat the heading with a
        /// continued marker.
        /// </summary>
        public static IReadOnlyList<SermonPointFrame> Plan(int number, string point, string verse,
            IReadOnlyList<string> minors, bool leadingSpace)
        {
            return Plan(number, point, verse, minors, leadingSpace, WidescreenBodyWidth, WidescreenBodyHeight);
        }

        /// <summary>
        /// Frames build up one minor at a time. Each fitting minor adds a new frame holding
        /// everything shown so far on that slide, so a point with three short minors gives four
        /// frames: heading alone, then one, two and three bullets.
        /// </summary>
        public static IReadOnlyList<SermonPointFrame> Plan(int number, string point, string verse,
            IReadOnlyList<string> minors, bool leadingSpace, float bodyWidth, float bodyHeight)
        {
            var frames = new List<SermonPointFrame>();
            List<string> current = new();
            bool continuing = false;

            // The first frame is always the heading with no minors, even when there are none to
            // add.
            frames.Add(Frame(Build(number, point, verse, current, leadingSpace), bodyWidth, continuing));

            if (minors == null) { LogFit(number, bodyWidth, bodyHeight, frames); return frames; }
            foreach (string raw in minors)
            {
                string minor = PrintedListText.StripLeadingMarker(raw);
                // A minor that is empty after stripping repeats the previous frame, which keeps
                // one frame per input minor after the heading.
                if (minor.Length == 0) { frames.Add(frames[frames.Count - 1]); continue; }

                var candidate = new List<string>(current) { minor };
                // Once continuing, the heading carries the continued marker and loses its leading
                // space.
                var paragraphs = Build(number, point, verse, candidate, leadingSpace && !continuing, continuing);
                if (Fits(paragraphs, bodyWidth, bodyHeight)) { frames.Add(Frame(paragraphs, bodyWidth, continuing)); current = candidate; continue; }

                // Would not fit: start a continuation frame carrying only
                // the minor that did not fit, with the heading repeated.
                var fresh = Build(number, point, verse, new[] { minor }, false, true);
                // A continuation frame starts with the repeated heading plus only the minor that
                // overflowed, and later minors accumulate onto it.
                if (Fits(fresh, bodyWidth, bodyHeight))
                {
                    continuing = true;
                    current = new List<string> { minor };
                    frames.Add(Frame(fresh, bodyWidth, true));
                    continue;
                }

                // When even heading plus minor cannot fit, the minor goes alone with no heading at
                // its full size. An empty current list means the next minor starts a fresh
                // heading-bearing continuation.
                SermonSlideParagraph sole = MinorOnly(minor);
                if (!Fits(new[] { sole }, bodyWidth, bodyHeight))
                    LogOversizedMinor(minor);
                continuing = true;
                current = new List<string>();
                frames.Add(Frame(new[] { sole }, bodyWidth, true));
            }
            LogFit(number, bodyWidth, bodyHeight, frames);
            return frames;
        }

        private static void LogFit(int number, float bodyWidth, float bodyHeight, IReadOnlyList<SermonPointFrame> frames)
        {
            var lines = new List<string>();
            lines.Add("Sermon point " + number.ToString(CultureInfo.InvariantCulture)
                + " body " + bodyWidth.ToString("0.0", CultureInfo.InvariantCulture)
                + " x " + bodyHeight.ToString("0.0", CultureInfo.InvariantCulture)
                + " usable " + ContentHeight(bodyHeight).ToString("0.0", CultureInfo.InvariantCulture));
            for (int i = 0; i < frames.Count; i++)
            {
                SermonPointFrame frame = frames[i];
                lines.Add("frame " + (i + 1).ToString(CultureInfo.InvariantCulture)
                    + (frame.Continuation ? " cont" : string.Empty)
                    + " height " + frame.TextHeight.ToString("0.0", CultureInfo.InvariantCulture));
                foreach (SermonSlideParagraph paragraph in frame.Paragraphs)
                {
                    // The fallback size and wrap width match ParagraphHeight, so logged figures
                    // line up with the fit decisions.
                    float size = paragraph.FontSize > 0f ? paragraph.FontSize : MinorFontSize;
                    float wrap = WrapWidth(paragraph, bodyWidth);
                    float measured = ListSlideFit.MeasuredHeight(paragraph.Text, wrap, size, paragraph.Bold, BodyFontName);
                    int lineCount = ListSlideFit.LineCount(paragraph.Text, wrap, size, paragraph.Bold, BodyFontName);
                    string sample = paragraph.Text ?? string.Empty;
                    // Long texts are cut to 80 characters to keep the log readable.
                    if (sample.Length > 80) sample = sample.Substring(0, 80);
                    lines.Add("  " + ParagraphHeight(paragraph, bodyWidth).ToString("0.0", CultureInfo.InvariantCulture)
                        + "pt measured " + measured.ToString("0.0", CultureInfo.InvariantCulture)
                        + " lineCount " + lineCount.ToString(CultureInfo.InvariantCulture)
                        + " wrap " + wrap.ToString("0.0", CultureInfo.InvariantCulture)
                        + " \"" + sample + "\"");
                }
            }
            SimpleFileLogger.LogInfo(string.Join(Environment.NewLine, lines));
        }

        /// <summary>
        /// Height of a run of paragraphs: the sum of their paragraph heights.
        /// </summary>
        public static float TextHeight(IReadOnlyList<SermonSlideParagraph> paragraphs, float bodyWidth)
        {
            if (paragraphs == null || paragraphs.Count == 0) return 0f;
            float height = 0f;
            foreach (SermonSlideParagraph paragraph in paragraphs)
                height += ParagraphHeight(paragraph, bodyWidth);
            return height;
        }

        /// <summary>
        /// Height of one paragraph: its own spacing before and after added to
        /// the height of its block of text. See BlockHeight for how a wrapping
        /// paragraph is measured.
        /// </summary>
        public static float ParagraphHeight(SermonSlideParagraph paragraph, float bodyWidth)
        {
            if (paragraph == null) return 0f;
            float size = paragraph.FontSize > 0f ? paragraph.FontSize : MinorFontSize;
            float factor = paragraph.LineSpacing > 0f ? paragraph.LineSpacing : LineHeightFactor;
            float measured = ListSlideFit.MeasuredHeight(paragraph.Text, WrapWidth(paragraph, bodyWidth), size, paragraph.Bold, BodyFontName);
            // The spacing before and after is added outside the line rounding, so an 18 pt leading
            // space always adds exactly 18 pt.
            return paragraph.SpaceBefore + paragraph.SpaceAfter + BlockHeight(measured, size, factor);
        }

        /// <summary>
        /// Height of a block of text from its measured height: rounded to whole
        /// lines of the given line spacing, and never less than the measured
        /// height or one line.
        /// </summary>
        public static float BlockHeight(float measured, float fontSize, float lineFactor)
        {
            // Line height is at least 1 pt, so a zero font size cannot cause a divide by zero
            // below.
            float lineHeight = Math.Max(1f, fontSize * (lineFactor > 0f ? lineFactor : LineHeightFactor));
            if (measured <= 0f) return lineHeight;
            // Measured height is rounded to the nearest whole line, with at least one line. At 30
            // pt and 1.2 spacing a line is 36 pt: measured 60 gives 2 lines, or 72, while measured
            // 50 gives 1 line and then stays 50, because the result is never below the measured
            // height.
            int lines = Math.Max(1, (int)Math.Round(measured / lineHeight, MidpointRounding.AwayFromZero));
            return Math.Max(measured, lines * lineHeight);
        }

        /// <summary>
        /// Usable height of the body rectangle after the insets and the bottom
        /// safety margin.
        /// </summary>
        public static float ContentHeight(float bodyHeight)
        {
            // Clamped at zero, so a body shorter than its insets and margin fits nothing rather
            // than going negative.
            return Math.Max(0f, bodyHeight - BodyInsetTop - BodyInsetBottom - BottomSafetyMargin);
        }

        public static string NoAutofitXml()
        {
            return new A.NoAutoFit().OuterXml;
        }

        /// <summary>
        /// Remove every autofit element and set NoAutoFit, so the text is never
        /// shrunk. A second autofit element is corrupt OpenXML.
        /// </summary>
        public static void SetNoAutofit(A.BodyProperties body)
        {
            if (body == null) return;
            // All three autofit kinds are removed first, so exactly one NoAutoFit remains even if
            // the method runs twice.
            var stale = body.ChildElements.Where(child =>
                child is A.NoAutoFit || child is A.NormalAutoFit || child is A.ShapeAutoFit).ToList();
            foreach (OpenXmlElement child in stale) child.Remove();
            body.AppendChild(new A.NoAutoFit());
        }

        /// <summary>
        /// Turn autofit off on the body shape of the given slides of a written
        /// deck: the second shape on a slide with two or more, otherwise the first.
        /// </summary>
        public static void ApplyNoAutofit(string pptxPath, IReadOnlyList<int> oneBasedSlideNumbers)
        {
            if (string.IsNullOrWhiteSpace(pptxPath) || oneBasedSlideNumbers == null
                || oneBasedSlideNumbers.Count == 0 || !File.Exists(pptxPath))
                return;
            // Duplicate and non-positive slide numbers are dropped. Numbers past the last slide
            // simply never match.
            var wanted = new HashSet<int>();
            foreach (int number in oneBasedSlideNumbers)
                if (number > 0) wanted.Add(number);
            if (wanted.Count == 0) return;

            using PresentationDocument doc = PresentationDocument.Open(pptxPath, true);
            if (doc.PresentationPart?.Presentation?.SlideIdList == null) return;
            var ids = doc.PresentationPart.Presentation.SlideIdList.Elements<SlideId>().ToList();
            // Slide numbers follow the order of the presentation's slide id list, not part names.
            for (int i = 0; i < ids.Count; i++)
            {
                if (!wanted.Contains(i + 1)) continue;
                string rel = ids[i].RelationshipId?.Value ?? string.Empty;
                if (rel.Length == 0) continue;
                if (doc.PresentationPart.GetPartById(rel) is not SlidePart part) continue;
                var shapes = part.Slide.Descendants<DocumentFormat.OpenXml.Presentation.Shape>().ToList();
                if (shapes.Count == 0) continue;
                // The second shape is taken as the body on the assumption that the first is the
                // title.
                DocumentFormat.OpenXml.Presentation.Shape body = shapes.Count >= 2 ? shapes[1] : shapes[0];
                // A shape with no body properties is passed as null and left untouched.
                SetNoAutofit(body.Descendants<A.BodyProperties>().FirstOrDefault());
                // Each changed slide is saved as it is processed, and the package is written when
                // the document is disposed.
                part.Slide.Save();
            }
        }

        private static bool Fits(IReadOnlyList<SermonSlideParagraph> paragraphs, float bodyWidth, float bodyHeight)
        {
            // A 0.05 pt tolerance keeps float rounding from pushing text that fits exactly onto a
            // new frame.
            return TextHeight(paragraphs, bodyWidth) <= ContentHeight(bodyHeight) + 0.05f;
        }

        private static SermonPointFrame Frame(IReadOnlyList<SermonSlideParagraph> paragraphs, float bodyWidth, bool continuation)
        {
            return new SermonPointFrame
            {
                Paragraphs = paragraphs,
                BodyFontSize = MinorFontSize,
                Continuation = continuation,
                TextHeight = TextHeight(paragraphs, bodyWidth)
            };
        }

        /// <summary>
        /// A minor taller than the slide is never shrunk: it stays at the
        /// readable size on a continuation frame of its own.
        /// </summary>
        private static SermonSlideParagraph MinorOnly(string body)
        {
            return new SermonSlideParagraph
            {
                Text = body,
                Level = MinorLevel,
                Bullet = true,
                BulletCharacter = '•',
                FirstMargin = MinorFirstMargin,
                LeftMargin = MinorLeftMargin,
                FontSize = MinorFontSize,
                SpaceBefore = 0f,
                SpaceAfter = 0f,
                LineSpacing = LineHeightFactor
            };
        }

        private static void LogOversizedMinor(string text)
        {
            string sample = text ?? string.Empty;
            if (sample.Length > 120) sample = sample.Substring(0, 120);
            SimpleFileLogger.LogWarning("Sermon point minor bullet is taller than the slide and was left at "
                + MinorFontSize.ToString("0", CultureInfo.InvariantCulture) + " pt: " + sample, null);
        }

        // The left margin counts against the usable width inside the insets.
        private static float WrapWidth(SermonSlideParagraph paragraph, float bodyWidth)
        {
            float insets = BodyInsetLeft + BodyInsetRight;
            // Both the wrap width and the width before the margin are kept at 40 pt or more. At
            // 828 pt the inner width is 813.6, giving 759.6 for headings (54 margin) and 771.6 for
            // minors (42 margin).
            float width = Math.Max(40f, bodyWidth - insets);
            return Math.Max(40f, width - Math.Max(0f, paragraph.LeftMargin));
        }
    }

    public sealed class SermonSeriesRecord
    {
        public string Name { get; set; } = string.Empty;
        public string Look { get; set; } = string.Empty;
        public string TitleGraphic { get; set; } = string.Empty;
    }

    public static class SermonPowerPointMail
    {
        /// <summary>File name prefix of a sermon PowerPoint.</summary>
        public const string FilePrefix = "Sermon PowerPoint for ";

        /// <summary>Subject from a sermon PowerPoint path: its file name without the extension, trimmed.</summary>
        public static string SubjectFromFile(string powerPointPath)
        {
            string name = Path.GetFileNameWithoutExtension(powerPointPath ?? string.Empty);
            // The prefix must match exactly and case-sensitively. Whatever follows it is trimmed,
            // and the prefix is kept with its trailing space.
            if (name.StartsWith(FilePrefix, StringComparison.Ordinal))
                return FilePrefix + name.Substring(FilePrefix.Length).Trim();
            return name.Trim();
        }
    }
}
