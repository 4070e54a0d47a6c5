/*
 * Turns one sermon outline into two parallel lists: slide plans for the deck and text blocks for
 * the printed notes. Both entry points treat a null outline as empty and hand custom formats to
 * SermonFormatDeck. Otherwise they branch on the outline's format and share the passage, scene and
 * topical filters and the cross-reference label. As a result, an entry left blank yields neither a
 * slide nor a section. Slides open with a title slide and may end with an invitation, while blocks
 * open with title, scripture and date. Paragraph separately builds one formatted Word paragraph
 * for the notes document.
 */
using System.Globalization;
using DocumentFormat.OpenXml.Wordprocessing;

namespace PrineZo;

// Slide text follows the outline's format: a point keeps its number, a passage its reference,
// a scene its picture. The notes document is built from the same sections so the two agree.
public static class SermonDeckLayout
{
    /// <summary>Slides for the deck, in the order the pastor will go through them.</summary>
    public static IReadOnlyList<SermonSlidePlan> Slides(SermonNotesOutline outline, string defaultBackground)
    {
        // A null outline becomes an empty one, so the rest of the method reads its properties
        // without null checks.
        outline ??= new SermonNotesOutline();
        // A user format lays out its own slides.
        if (outline.UsesCustomFormat)
        {
            // Custom formats skip the opening slide, the background choice and the invitation
            // below; the resolved format and the custom sections decide the whole list.
            return SermonFormatDeck.Slides(SermonFormatLibrary.Resolve(outline.CustomFormatKey), outline.CustomSections,
                outline.Title, outline.Scripture, defaultBackground);
        }

        // The background is chosen once and set on every slide, so a series look covers the
        // opening and invitation slides too.
        var background = BackgroundFor(outline, defaultBackground);

        var slides = new List<SermonSlidePlan>
        {
            // Opening: the message title and scripture; a series also carries its name and title graphic.
            new()
            {
                // Extra carries the trimmed series name only for the Series format. The title
                // graphic is used only when that file exists at build time; otherwise the path is
                // empty.
                Role = SermonSlideRole.Opening,
                Heading = outline.Title ?? string.Empty,
                Body = outline.Scripture ?? string.Empty,
                Extra = outline.Format == SermonFormat.Series ? (outline.SeriesName ?? string.Empty).Trim() : string.Empty,
                PicturePath = outline.Format == SermonFormat.Series && File.Exists(outline.SeriesTitleGraphic)
                    ? outline.SeriesTitleGraphic : string.Empty,
                BackgroundPath = background,
            },
        };

        // Any format value not listed here falls to AddPoints, which numbers the points.
        switch (outline.Format)
        {
            case SermonFormat.Expository: AddPassages(slides, outline, background); break;
            case SermonFormat.Narrative: AddScenes(slides, outline, background); break;
            case SermonFormat.Topical: AddTopical(slides, outline, background); break;
            case SermonFormat.Series: AddSeries(slides, outline, background); break;
            case SermonFormat.Devotional: AddDevotional(slides, outline, background); break;
            default: AddPoints(slides, outline, background); break;
        }

        // The invitation is appended last and only when it has non-whitespace text, trimmed.
        if (!string.IsNullOrWhiteSpace(outline.Invitation))
        {
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Invitation, Heading = Strings.Gen_Sermon_Invitation, Body = outline.Invitation.Trim(), BackgroundPath = background });
        }

        return slides;
    }

    /// <summary>Sections in document order, so the printed notes follow the message as it is told.</summary>
    public static IReadOnlyList<SermonDocumentBlock> Document(SermonNotesOutline outline)
    {
        // Same null handling as Slides, so both lists come from the same defaults.
        outline ??= new SermonNotesOutline();
        if (outline.UsesCustomFormat)
        {
            // Typed date text wins over ServiceDate. ServiceDate is formatted as full month name,
            // day and four-digit year in the current culture, and no date at all gives an empty
            // string.
            var on = !string.IsNullOrWhiteSpace(outline.DateText)
                ? outline.DateText
                : outline.ServiceDate?.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture) ?? string.Empty;
            return SermonFormatDeck.Document(SermonFormatLibrary.Resolve(outline.CustomFormatKey), outline.CustomSections,
                outline.Title, outline.Scripture, on);
        }

        var blocks = new List<SermonDocumentBlock>();
        // AddBlock drops empty text, so a missing title or scripture leaves no block rather than a
        // blank line.
        AddBlock(blocks, "title", outline.Title);
        AddBlock(blocks, "scripture", outline.Scripture);
        // Same date rule as the custom branch above.
        AddBlock(blocks, "date", !string.IsNullOrWhiteSpace(outline.DateText)
            ? outline.DateText
            : outline.ServiceDate?.ToString("MMMM d, yyyy", CultureInfo.CurrentCulture) ?? string.Empty);

        switch (outline.Format)
        {
            case SermonFormat.Expository:
                foreach (var passage in ContentPassages(outline))
                {
                    AddBlock(blocks, "heading", passage.Reference);
                    AddBlock(blocks, "body", passage.Explanation);
                    // The labelled cross reference becomes a note block, the same text the passage
                    // slide carries in Extra.
                    AddBlock(blocks, "note", CrossReferenceLine(passage.CrossReference));
                }
                break;
            case SermonFormat.Narrative:
                foreach (var scene in ContentScenes(outline))
                {
                    AddBlock(blocks, "body", scene.Text);
                    // The picture's own title carries the same words the slide shows.
                    if (!string.IsNullOrWhiteSpace(scene.PictureTitle))
                    {
                        AddBlock(blocks, "note", scene.PictureTitle);
                    }
                }
                // The label is chosen only when the lesson has content; otherwise the empty string
                // makes AddBlock drop the heading, so a label never stands without its text.
                AddBlock(blocks, "heading", string.IsNullOrWhiteSpace(outline.Lesson) ? string.Empty : Strings.Gen_Sermon_Lesson);
                AddBlock(blocks, "body", outline.Lesson);
                break;
            case SermonFormat.Topical:
                // Same rule as the lesson heading: no theme, no Theme label.
                AddBlock(blocks, "heading", string.IsNullOrWhiteSpace(outline.Theme) ? string.Empty : Strings.Gen_Sermon_Theme);
                AddBlock(blocks, "body", outline.Theme);
                foreach (var passage in ContentTopical(outline))
                {
                    AddBlock(blocks, "heading", passage.Reference);
                    AddBlock(blocks, "body", passage.Note);
                }
                // Same rule for the summary label.
                AddBlock(blocks, "heading", string.IsNullOrWhiteSpace(outline.Summary) ? string.Empty : Strings.Gen_Sermon_Summary);
                AddBlock(blocks, "body", outline.Summary);
                break;
            case SermonFormat.Series:
                AddBlock(blocks, "heading", outline.SeriesName);
                // Both series labels follow the same rule, appearing only when their text is
                // present.
                AddBlock(blocks, "heading", string.IsNullOrWhiteSpace(outline.LastWeekRecap) ? string.Empty : Strings.Gen_Sermon_LastWeek);
                AddBlock(blocks, "body", outline.LastWeekRecap);
                AddBlock(blocks, "heading", string.IsNullOrWhiteSpace(outline.ThisMessage) ? string.Empty : Strings.Gen_Sermon_ThisMessage);
                AddBlock(blocks, "body", outline.ThisMessage);
                break;
            case SermonFormat.Devotional:
                // This uses the same cap as AddDevotional. Blank pauses are skipped without
                // counting, and once five are kept the rest are passed over. For example, pauses
                // a, blank, b, c, d, e, f keep a through e.
                var n = 0;
                foreach (var pause in outline.DevotionalSlides)
                {
                    if (string.IsNullOrWhiteSpace(pause.Text) || n >= 5)
                    {
                        continue;
                    }
                    n++;
                    AddBlock(blocks, "body", pause.Text);
                }
                break;
            default:
                // Points are not filtered here as they are in AddPoints. Blank fields disappear
                // only through AddBlock, and the heading carries no number.
                foreach (var point in outline.Points)
                {
                    AddBlock(blocks, "heading", point.Text);
                    AddBlock(blocks, "note", point.Verse);
                    foreach (var sub in point.SubPoints)
                    {
                        AddBlock(blocks, "body", sub.Text);
                    }
                }
                AddBlock(blocks, "body", outline.Conclusion);
                break;
        }

        // The invitation heading is added only together with its text, matching the invitation
        // slide.
        if (!string.IsNullOrWhiteSpace(outline.Invitation))
        {
            AddBlock(blocks, "heading", Strings.Gen_Sermon_Invitation);
            AddBlock(blocks, "body", outline.Invitation);
        }

        return blocks;
    }

    /// <summary>
    /// A point that is blank in text, verse and every sub point is skipped and uses no number. The
    /// points A, blank, C therefore give "1.  A" and "2.  C". A point with only a verse still gets
    /// a slide, with heading "n.  " and an empty PointText.
    /// </summary>
    private static void AddPoints(List<SermonSlidePlan> slides, SermonNotesOutline outline, string background)
    {
        var number = 1;
        foreach (var point in outline.Points)
        {
            if (string.IsNullOrWhiteSpace(point.Text) && string.IsNullOrWhiteSpace(point.Verse)
                && point.SubPoints.All(sub => string.IsNullOrWhiteSpace(sub.Text)))
            {
                continue;
            }

            // Only non-blank sub points are kept, trimmed. They are joined with newlines for Body
            // and also kept as a list in PointMinors.
            var minors = new List<string>();
            foreach (var sub in point.SubPoints)
            {
                if (!string.IsNullOrWhiteSpace(sub.Text))
                {
                    minors.Add(sub.Text.Trim());
                }
            }

            var text = (point.Text ?? string.Empty).Trim();
            slides.Add(new SermonSlidePlan
            {
                Role = SermonSlideRole.Point,
                Heading = number + ".  " + text,
                Body = string.Join("\n", minors),
                Extra = point.Verse ?? string.Empty,
                PointText = text,
                PointMinors = minors,
                BackgroundPath = background,
            });
            // The number advances only after a slide is added, so skipped points leave no gap.
            number++;
        }

        if (!string.IsNullOrWhiteSpace(outline.Conclusion))
        {
            // The conclusion slide reuses the message title as its heading and closes the points
            // run.
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Conclusion, Heading = outline.Title ?? string.Empty, Body = outline.Conclusion.Trim(), BackgroundPath = background });
        }
    }

    // Expository: one slide per passage, with its explanation and cross reference.
    private static void AddPassages(List<SermonSlidePlan> slides, SermonNotesOutline outline, string background)
    {
        // Only passages with a non-blank reference, explanation or cross reference reach here, so
        // the slide list matches the passage sections in Document.
        foreach (var passage in ContentPassages(outline))
        {
            slides.Add(new SermonSlidePlan
            {
                Role = SermonSlideRole.Passage,
                Heading = passage.Reference.Trim(),
                Body = passage.Explanation.Trim(),
                Extra = CrossReferenceLine(passage.CrossReference),
                BackgroundPath = background,
            });
        }
    }

    // Narrative: one slide per scene with its picture. The lesson closes the run.
    private static void AddScenes(List<SermonSlidePlan> slides, SermonNotesOutline outline, string background)
    {
        foreach (var scene in ContentScenes(outline))
        {
            // The picture file is resolved when the deck is built; the media id travels with the slide.
            var picture = SermonScenePicture.ResolveFile(scene.MediaId, scene.PictureTitle);
            slides.Add(new SermonSlidePlan
            {
                Role = SermonSlideRole.Scene,
                Heading = outline.Title ?? string.Empty,
                Body = scene.Text.Trim(),
                Extra = scene.PictureTitle ?? string.Empty,
                PicturePath = picture,
                MediaId = scene.MediaId,
                BackgroundPath = background,
            });
        }

        // The lesson slide comes after all scenes and only when the lesson has text.
        if (!string.IsNullOrWhiteSpace(outline.Lesson))
        {
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Lesson, Heading = Strings.Gen_Sermon_Lesson, Body = outline.Lesson.Trim(), BackgroundPath = background });
        }
    }

    // Topical: the theme states the topic, then one slide per passage with its note, then the summary.
    private static void AddTopical(List<SermonSlidePlan> slides, SermonNotesOutline outline, string background)
    {
        // The theme slide leads the topical run only when a theme is set.
        if (!string.IsNullOrWhiteSpace(outline.Theme))
        {
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Theme, Heading = Strings.Gen_Sermon_Theme, Body = outline.Theme.Trim(), BackgroundPath = background });
        }

        // Passages blank in both reference and note are already filtered out, matching the topical
        // sections in Document.
        foreach (var passage in ContentTopical(outline))
        {
            slides.Add(new SermonSlidePlan
            {
                Role = SermonSlideRole.TopicalPassage,
                Heading = passage.Reference.Trim(),
                Body = passage.Note.Trim(),
                BackgroundPath = background,
            });
        }

        // The summary slide closes the run only when it has text.
        if (!string.IsNullOrWhiteSpace(outline.Summary))
        {
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Summary, Heading = Strings.Gen_Sermon_Summary, Body = outline.Summary.Trim(), BackgroundPath = background });
        }
    }

    // Series: the run so far, then what this week adds. The service's title and scripture come
    // from the opening slide the caller adds before these.
    private static void AddSeries(List<SermonSlidePlan> slides, SermonNotesOutline outline, string background)
    {
        // Each of the two series slides is added only when its text is non-blank, recap first.
        if (!string.IsNullOrWhiteSpace(outline.LastWeekRecap))
        {
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Recap, Heading = Strings.Gen_Sermon_LastWeek, Body = outline.LastWeekRecap.Trim(), BackgroundPath = background });
        }

        if (!string.IsNullOrWhiteSpace(outline.ThisMessage))
        {
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Message, Heading = Strings.Gen_Sermon_ThisMessage, Body = outline.ThisMessage.Trim(), BackgroundPath = background });
        }
    }

    // Devotional: up to five slides. The heading stays the message title on every one.
    private static void AddDevotional(List<SermonSlidePlan> slides, SermonNotesOutline outline, string background)
    {
        // A pause counts toward the five only when it has text. Later pauses are skipped by
        // continue, so the loop runs to the end but adds nothing more.
        var n = 0;
        foreach (var pause in outline.DevotionalSlides)
        {
            if (string.IsNullOrWhiteSpace(pause.Text) || n >= 5)
            {
                continue;
            }
            n++;
            // Each devotional slide keeps the message title as its heading.
            slides.Add(new SermonSlidePlan { Role = SermonSlideRole.Devotional, Heading = outline.Title ?? string.Empty, Body = pause.Text.Trim(), BackgroundPath = background });
        }
    }

    // A series uses its own background when the file exists; otherwise the default one.
    private static string BackgroundFor(SermonNotesOutline outline, string defaultBackground)
    {
        // The series look is used only for the Series format with an existing file. Other formats
        // get the default even when SeriesLook is set.
        if (outline.Format == SermonFormat.Series
            && !string.IsNullOrWhiteSpace(outline.SeriesLook) && File.Exists(outline.SeriesLook))
        {
            return outline.SeriesLook;
        }
        // A null default becomes an empty string, so slides never carry a null background.
        return defaultBackground ?? string.Empty;
    }

    // Entries left blank in the file are not slides and not sections either.
    private static IEnumerable<SermonPassage> ContentPassages(SermonNotesOutline outline)
    {
        // This is lazy, so Slides and Document each filter the passages again on their own
        // enumeration.
        foreach (var passage in outline.Passages)
        {
            if (!string.IsNullOrWhiteSpace(passage.Reference) || !string.IsNullOrWhiteSpace(passage.Explanation)
                || !string.IsNullOrWhiteSpace(passage.CrossReference))
            {
                yield return passage;
            }
        }
    }

    // A scene with only a picture still earns its slide, so an image with no words is kept
    // rather than thrown away with the blanks.
    private static IEnumerable<SermonScene> ContentScenes(SermonNotesOutline outline)
    {
        foreach (var scene in outline.Scenes)
        {
            // A positive MediaId alone keeps the scene, even when its text and picture title are
            // blank.
            if (!string.IsNullOrWhiteSpace(scene.Text) || !string.IsNullOrWhiteSpace(scene.PictureTitle) || scene.MediaId > 0)
            {
                yield return scene;
            }
        }
    }

    private static IEnumerable<SermonTopicalPassage> ContentTopical(SermonNotesOutline outline)
    {
        foreach (var passage in outline.TopicalPassages)
        {
            // A topical passage is kept when either its reference or its note has text.
            if (!string.IsNullOrWhiteSpace(passage.Reference) || !string.IsNullOrWhiteSpace(passage.Note))
            {
                yield return passage;
            }
        }
    }

    // The cross reference behind its label, or nothing when there is none.
    private static string CrossReferenceLine(string reference)
    {
        // For example, " John 3:16 " yields the label, a space and "John 3:16", while null or
        // whitespace yields an empty string.
        var text = (reference ?? string.Empty).Trim();
        return text.Length == 0 ? string.Empty : Strings.Gen_Sermon_CrossReference + " " + text;
    }

    /// <summary>
    /// Bold, italic and size are appended in that order, matching the run property order the
    /// WordprocessingML schema requires. The size string is in half-points, so "24" gives 12 point,
    /// and before is the spacing above the paragraph in twentieths of a point.
    /// </summary>
    public static Paragraph Paragraph(string text, bool bold, bool italic, string size, string before, bool center)
    {
        var properties = new RunProperties();
        if (bold)
        {
            properties.Append(new Bold());
        }
        if (italic)
        {
            properties.Append(new Italic());
        }
        properties.Append(new FontSize { Val = size });

        var paragraphProperties = new ParagraphProperties(new SpacingBetweenLines { Before = before });
        if (center)
        {
            // Centring is added only on request; without it the paragraph keeps the document's
            // default alignment.
            paragraphProperties.Append(new Justification { Val = JustificationValues.Center });
        }

        // Space preservation keeps leading and trailing spaces in the text, and null text becomes
        // an empty run.
        return new Paragraph(paragraphProperties, new Run(properties, new Text(text ?? string.Empty) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }));
    }

    /// <summary>
    /// Every notes block goes through here; text is trimmed and dropped when nothing remains, so no
    /// block has empty text.
    /// </summary>
    private static void AddBlock(List<SermonDocumentBlock> blocks, string kind, string text)
    {
        var value = (text ?? string.Empty).Trim();
        if (value.Length == 0)
        {
            return;
        }
        blocks.Add(new SermonDocumentBlock { Kind = kind, Text = value });
    }
}
