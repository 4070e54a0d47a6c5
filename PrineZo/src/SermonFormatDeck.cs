/*
 * SermonScenePicture packs a Media Library id and a picture title into one stored string, reads it
 * back, and turns it into a file on disk. SermonFormatDeck builds slides in Slides, which starts
 * with one opening draft and then walks the blocks from SermonFormatLibrary.Blocks in order. A
 * repeatable block runs once per row up to RowCount, and every other block runs once as row 1. For
 * each row, AddBlock either rewrites the opening draft or appends a new draft, and the drafts are
 * then copied into SermonSlidePlan objects. Document and OneOffSlides both build on Slides,
 * OneOffSlides through Sample, and scene slides call ResolveFile, which may write a temporary
 * file.
 */
namespace PrineZo;

/// <summary>One picture a sermon keeps.
/// The stored title carries the Media Library id with it (<c>5|key-title.jpg</c>) so an old file whose
/// link has gone still opens from the Library's bytes.
/// A plain existing path is the older form and still works.
/// </summary>
public static class SermonScenePicture
{
    /// <summary>The most devotional slides.</summary>
    public const int DevotionalMax = 5;

    /// <summary>The fewest devotional slides.</summary>
    public const int DevotionalMin = 3;

    /// <summary>
    /// When mediaId is 0 or less, the result is just the flattened title with no bar. For example,
    /// Store(5, "key-title.jpg") gives "5|key-title.jpg", Store(5, "") gives "5", and Store(0,
    /// "a\nb") gives "a b".
    /// </summary>
    public static string Store(int mediaId, string title)
    {
        // Line breaks are flattened to spaces so the stored value stays on one line.
        string clean = OneLine(title);
        if (mediaId > 0)
        {
            return clean.Length == 0
                ? mediaId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                : mediaId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + clean;
        }
        return clean;
    }

    public static void Read(string? stored, out int mediaId, out string title)
    {
        // The whole trimmed string is returned with id 0 unless the text before the first bar
        // parses as a positive integer.
        mediaId = 0;
        title = (stored ?? string.Empty).Trim();
        int bar = title.IndexOf('|');
        // A bar at index 0, or no bar at all, leaves the value as a plain title or path.
        if (bar <= 0) return;
        // NumberStyles.None rejects signs and inner spaces. So "5|a.jpg" gives 5 and "a.jpg",
        // while "-3|a.jpg", "5 |a.jpg" and "0|a.jpg" keep the whole string as the title.
        if (int.TryParse(title.AsSpan(0, bar), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int id) && id > 0)
        {
            mediaId = id;
            title = title[(bar + 1)..].Trim();
        }
    }

    /// <summary>The live file, even when the old path string has gone stale.</summary>
    public static string ResolveFile(int mediaId, string titleOrPath)
    {
        string tried = (titleOrPath ?? string.Empty).Trim();
        // An existing path is returned first, which keeps the older plain-path form working.
        if (tried.Length > 0 && File.Exists(tried)) return tried;
        // The Library is searched only for a positive id; otherwise the result is empty.
        if (mediaId > 0)
        {
            try
            {
                MediaItem? item = MediaLibraryDatabase.Instance.Get(mediaId);
                if (item is not null)
                {
                    // The item's stored location is used when that file still exists.
                    if (!string.IsNullOrWhiteSpace(item.StorageLocation) && File.Exists(item.StorageLocation))
                    {
                        return item.StorageLocation;
                    }
                    // Failing that, the stored bytes are written out. The file name depends only
                    // on the id and extension, so repeated calls overwrite the same temporary
                    // file.
                    if (item.ImageData is { Length: > 0 } data)
                    {
                        string folder = Path.Combine(Path.GetTempPath(), "LorleVel-sermon-pictures");
                        Directory.CreateDirectory(folder);
                        // Any MIME type containing "png" gives ".png", and every other type is
                        // written as ".jpg".
                        string extension = item.MimeType.Contains("png", StringComparison.OrdinalIgnoreCase)
                            ? ".png" : ".jpg";
                        string outFile = Path.Combine(folder, "media-" + mediaId.ToString(System.Globalization.CultureInfo.InvariantCulture) + extension);
                        File.WriteAllBytes(outFile, data);
                        return outFile;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
            {
                return string.Empty;
            }
        }
        // An empty result means no file was found; AddBlock then shows the picture title as text
        // instead.
        return string.Empty;
    }

    private static string OneLine(string value) =>
        (value ?? string.Empty).Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Trim();
}

/// <summary>
/// Lays a sermon format and its answers out as preview slides and document blocks.
/// </summary>
public static class SermonFormatDeck
{
    /// <summary>A format's own sections, for the "how this will be set out" preview.
    /// A repeatable section says it repeats.</summary>
    public static System.Collections.Generic.IReadOnlyList<string> FormLines(SermonFormatDefinition? definition)
    {
        System.Collections.Generic.List<string> lines = [];
        foreach (SermonFormatBlock block in SermonFormatLibrary.Blocks(definition))
        {
            foreach (SermonFormatSection row in block.Sections)
            {
                // A section with no label falls back to its key, and every section in a repeatable
                // block gets the translated "repeats" marker.
                string label = row.Label.Length == 0 ? row.Key : row.Label;
                lines.Add(block.Repeatable ? label + " (" + Strings.SermonFormatDesigner_Repeats + ")" : label);
            }
        }
        return lines;
    }

    /// <summary>A model deck: every section answered once with its own label.</summary>
    public static System.Collections.Generic.IReadOnlyList<SermonSlidePlan> Sample(SermonFormatDefinition? definition)
    {
        // Each section is answered once as row 1 with its own label as the text. Scene sections
        // also get the label as the picture title, so their slide is not dropped for lacking a
        // picture.
        System.Collections.Generic.List<SermonSectionAnswer> answers = [];
        if (definition is not null)
        {
            foreach (SermonFormatSection section in definition.Sections)
            {
                answers.Add(new SermonSectionAnswer
                {
                    Key = section.Key, Number = 1, Text = section.Label,
                    PictureTitle = section.Type == SermonSectionType.Scene ? section.Label : string.Empty
                });
            }
        }
        // Title, scripture and background are empty here, so the opening slide's heading and body
        // come only from title- or scripture-layout sections.
        return Slides(definition, answers, string.Empty, string.Empty, string.Empty);
    }

    public static System.Collections.Generic.IReadOnlyList<SermonSlidePlan> Slides(
        SermonFormatDefinition? definition,
        System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers,
        string title,
        string scripture,
        string background)
    {
        // A null background becomes empty, and the same value is given to every draft.
        string pictureBackground = background ?? string.Empty;
        System.Collections.Generic.List<Draft> drafts =
        [
            new Draft
            {
                // The opening draft is always at index 0. AddBlock edits it in place, and Document
                // reads slides[0] relying on it.
                Role = SermonSlideRole.Opening,
                Heading = title ?? string.Empty,
                Body = scripture ?? string.Empty,
                Background = pictureBackground,
            }
        ];

        foreach (SermonFormatBlock block in SermonFormatLibrary.Blocks(definition))
        {
            // Non-repeatable blocks run once as row 1, so they read only answers numbered 1. A
            // repeatable block with no answers produces no slides.
            int rows = block.Repeatable ? RowCount(block, answers) : 1;
            for (int row = 1; row <= rows; row++)
            {
                AddBlock(drafts, block, row, answers, pictureBackground);
            }
        }

        return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(drafts, draft => new SermonSlidePlan
        {
            Role = draft.Role,
            Heading = draft.Heading,
            Body = draft.Body,
            Extra = draft.Extra,
            PointText = draft.PointText,
            PointMinors = draft.PointMinors,
            PicturePath = draft.Picture,
            MediaId = draft.MediaId,
            BackgroundPath = draft.Background,
        }));
    }

    /// <summary>The sermon as document blocks: title, scripture, date, then each slide's heading,
    /// body and note.</summary>
    public static System.Collections.Generic.IReadOnlyList<SermonDocumentBlock> Document(
        SermonFormatDefinition? definition,
        System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers,
        string title,
        string scripture,
        string date)
    {
        System.Collections.Generic.List<SermonDocumentBlock> blocks = [];
        // An empty background is passed because document blocks carry only text.
        System.Collections.Generic.IReadOnlyList<SermonSlidePlan> slides = Slides(definition, answers, title, scripture, string.Empty);
        AddDocument(blocks, "title", slides[0].Heading);
        AddDocument(blocks, "scripture", slides[0].Body);
        AddDocument(blocks, "date", date);
        // Skipping the opening slide keeps title and scripture from being written twice.
        foreach (SermonSlidePlan slide in System.Linq.Enumerable.Skip(slides, 1))
        {
            AddDocument(blocks, "heading", slide.Heading);
            AddDocument(blocks, "body", slide.Body);
            AddDocument(blocks, "note", slide.Extra);
        }
        return blocks;
    }

    /// <summary>A format's sample as one-off slides. A format with nothing at all still gets one
    /// empty, named slide.</summary>
    public static System.Collections.Generic.List<OneOffSlide> OneOffSlides(SermonFormatDefinition? definition)
    {
        System.Collections.Generic.List<OneOffSlide> slides = [];
        foreach (SermonSlidePlan slide in Sample(definition))
        {
            string heading = slide.Heading.Trim();
            string body = slide.Body.Trim();
            // The slide's extra text, such as a verse or picture title, is appended to the body on
            // its own line.
            string point = slide.Extra.Trim();
            if (point.Length > 0)
            {
                body = body.Length == 0 ? point : body + "\n" + point;
            }
            // Slides with neither heading nor body are skipped; ids are numbered from the count,
            // so they stay consecutive after a skip.
            if (heading.Length == 0 && body.Length == 0)
            {
                continue;
            }
            slides.Add(new OneOffSlide
            {
                Id = "slide-" + (slides.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                Title = heading, Body = body, Placement = "background",
            });
        }
        if (slides.Count == 0)
        {
            // The single fallback slide is titled with the format name, which is empty for a null
            // definition.
            slides.Add(new OneOffSlide { Id = "slide-1", Title = definition?.Name ?? string.Empty, Placement = "background" });
        }
        return slides;
    }

    private static void AddBlock(System.Collections.Generic.List<Draft> drafts,
        SermonFormatBlock block, int row, System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers,
        string background)
    {
        // A title- or scripture-layout block changes the opening only when its answer has text;
        // otherwise the title or scripture passed to Slides is kept.
        Draft opening = drafts[0];
        if (!block.Repeatable
            && block.Sections.Count == 1
            && block.Sections[0].Layout == SermonSlideLayout.Title)
        {
            string value = Text(answers, block.Sections[0].Key, row);
            if (value.Length > 0) opening.Heading = value;
            return;
        }
        if (!block.Repeatable
            && block.Sections.Count == 1
            && block.Sections[0].Layout == SermonSlideLayout.Scripture)
        {
            string value = Text(answers, block.Sections[0].Key, row);
            if (value.Length > 0) opening.Body = value;
            return;
        }
        // The branches are tried in order: point, then scene, then closing, then the fallback. So
        // a block holding both a point and a scene section becomes a point slide.
        if (System.Linq.Enumerable.Any(block.Sections, section => section.Type == SermonSectionType.Point))
        {
            // The heading is the first non-empty point, the body is all sub-points joined by
            // newlines, and the extra is the first non-empty verse.
            string point = FirstOfType(block, answers, row, SermonSectionType.Point);
            string verse = FirstOfType(block, answers, row, SermonSectionType.Verse);
            System.Collections.Generic.List<string> minors = ListOfType(block, answers, row, SermonSectionType.SubPoint);
            string minor = JoinOfType(block, answers, row, SermonSectionType.SubPoint);
            if (point.Length == 0 && verse.Length == 0 && minor.Length == 0) return;
            drafts.Add(new Draft
            {
                Role = SermonSlideRole.Point,
                Heading = point,
                Body = minor,
                Extra = verse,
                PointText = point,
                PointMinors = minors,
                Background = background
            });
            return;
        }
        if (System.Linq.Enumerable.Any(block.Sections, section => section.Type == SermonSectionType.Scene))
        {
            // Only the first scene section in the block is used.
            SermonFormatSection scene = System.Linq.Enumerable.First(
                block.Sections, section => section.Type == SermonSectionType.Scene);
            SermonSectionAnswer? picture = Find(answers, scene.Key, row);
            string description = picture?.Text ?? string.Empty;
            bool hasRealPicture = picture is not null && picture.MediaId > 0;
            bool hasNamedPicture = picture is not null && picture.PictureTitle.Length > 0;
            // A scene is dropped only when it has no description, no media id and no picture
            // title.
            if (description.Length == 0 && !hasRealPicture && !hasNamedPicture) return;
            // The picture title is passed exactly as stored and the id is given separately.
            string note = SermonScenePicture.ResolveFile(picture?.MediaId ?? 0, picture?.PictureTitle);
            drafts.Add(new Draft
            {
                Role = SermonSlideRole.Scene,
                Heading = scene.Label,
                Body = description.Trim(),
                Extra = note.Length > 0 ? string.Empty : picture?.PictureTitle ?? string.Empty,
                Picture = note,
                MediaId = picture?.MediaId ?? 0,
                Background = background
            });
            return;
        }
        // A closing block becomes an Invitation slide headed by the section label, and it is
        // dropped when its answer is empty.
        if (!block.Repeatable
            && block.Sections.Count == 1
            && block.Sections[0].Layout == SermonSlideLayout.Closing)
        {
            string value = Text(answers, block.Sections[0].Key, row);
            if (value.Length == 0) return;
            drafts.Add(new Draft
            {
                Role = SermonSlideRole.Invitation,
                Heading = block.Sections[0].Label,
                Body = value,
                Background = background
            });
            return;
        }

        // The first non-empty answer becomes the heading and the later ones become body lines. For
        // example, answers "A", "", "B" give heading "A" and body "B".
        string heading = string.Empty;
        System.Collections.Generic.List<string> lines = [];
        foreach (SermonFormatSection section in block.Sections)
        {
            string value = Text(answers, section.Key, row);
            if (value.Length == 0) continue;
            if (heading.Length == 0) heading = value; else lines.Add(value);
        }
        if (heading.Length == 0) return;
        drafts.Add(new Draft
        {
            Role = SermonSlideRole.Devotional,
            Heading = heading,
            Body = string.Join("\n", lines),
            Background = background
        });
    }

    /// <summary>
    /// The count is the highest answer number, among this block's sections, that has content. For
    /// example, rows 1 and 3 with text and row 2 empty give 3 rows, and row 2 then yields a slide
    /// only if AddBlock finds something for it.
    /// </summary>
    private static int RowCount(SermonFormatBlock block, System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers)
    {
        int count = 0;
        if (answers is null) return 0;
        foreach (SermonFormatSection section in block.Sections)
        {
            foreach (SermonSectionAnswer row in answers)
            {
                // Keys match without regard to case, and numbers no higher than the current count
                // are skipped because they cannot raise it.
                if (row is null || !row.Key.Equals(section.Key, StringComparison.OrdinalIgnoreCase) || row.Number <= count)
                {
                    continue;
                }
                if (HasWords(row))
                {
                    count = row.Number;
                }
            }
        }
        return count;
    }

    /// <summary>A row counts when it has text, a picture or a picture title.</summary>
    private static bool HasWords(SermonSectionAnswer answer) =>
        !string.IsNullOrWhiteSpace(answer.Text) || answer.MediaId > 0 || !string.IsNullOrWhiteSpace(answer.PictureTitle);

    private static string Text(System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers, string key, int row) =>
        (Find(answers, key, row)?.Text ?? string.Empty).Trim();

    /// <summary>
    /// The first answer matching both key and row number wins, so later duplicates are ignored.
    /// </summary>
    private static SermonSectionAnswer? Find(System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers, string key, int row)
    {
        if (answers is null) return null;
        foreach (SermonSectionAnswer answer in answers)
        {
            if (answer is not null && answer.Number == row && answer.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                return answer;
            }
        }
        return null;
    }

    private static string FirstOfType(SermonFormatBlock block, System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers,
        int row, SermonSectionType type)
    {
        // Sections are searched in block order, and Text trims each value before the emptiness
        // check.
        foreach (SermonFormatSection section in block.Sections)
        {
            if (section.Type != type) continue;
            string value = Text(answers, section.Key, row);
            if (value.Length > 0) return value;
        }
        return string.Empty;
    }
    private static string JoinOfType(SermonFormatBlock block, System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers,
        int row, SermonSectionType type) =>
        string.Join("\n", ListOfType(block, answers, row, type));

    private static System.Collections.Generic.List<string> ListOfType(SermonFormatBlock block, System.Collections.Generic.IReadOnlyList<SermonSectionAnswer>? answers, int row, SermonSectionType type)
    {
        List<string> lines = [];
        foreach (SermonFormatSection section in block.Sections)
        {
            if (section.Type != type) continue;
            string value = Text(answers, section.Key, row);
            if (value.Length > 0) lines.Add(value);
        }
        return lines;
    }

    /// <summary>
    /// Text is trimmed and empty text adds no block, so a slide with an empty body contributes only
    /// its heading.
    /// </summary>
    private static void AddDocument(System.Collections.Generic.List<SermonDocumentBlock> blocks, string kind, string text)
    {
        string clean = (text ?? string.Empty).Trim();
        if (clean.Length == 0) return;
        blocks.Add(new SermonDocumentBlock { Kind = kind, Text = clean });
    }

    /// <summary>
    /// Heading and Body are settable so AddBlock can rewrite the opening draft after Slides has
    /// created it; Role and Background are fixed when the draft is made.
    /// </summary>
    private sealed class Draft
    {
        public SermonSlideRole Role { get; init; }
        public string Heading { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;
        public string Extra { get; set; } = string.Empty;
        public string PointText { get; set; } = string.Empty;
        public System.Collections.Generic.IReadOnlyList<string>? PointMinors { get; set; }
        public string Picture { get; set; } = string.Empty;
        public int MediaId { get; set; }
        public string Background { get; init; } = string.Empty;
    }
}
