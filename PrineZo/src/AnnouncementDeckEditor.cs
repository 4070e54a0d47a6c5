/*
 * Reads and edits .pptx decks through the Open XML SDK, always finding slides through the
 * presentation's slide id list, so every index here is a position in that list. Count, Captions
 * and SlideTexts open the file read-only. The editing methods open it for writing, add or remove
 * slide parts, insert or remove a SlideId entry and then save the presentation part before the
 * using block disposes the document. New slides borrow the layout of the first slide and get their
 * numeric id from NextId. Pictures become image parts, and Blip elements refer to them by
 * relationship id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using P = DocumentFormat.OpenXml.Presentation;

namespace PrineZo;

/// <summary>
/// Edits finished .pptx announcement decks directly, without PowerPoint or LibreOffice:
/// pictures are added as picture slides and an image can be set behind a slide's own art.
/// </summary>
public static class AnnouncementDeckEditor
{
    public static int Count(string path)
    {
        using PresentationDocument document = PresentationDocument.Open(path, false);
        // A deck with no slide id list counts as zero, because Ids returns an empty list rather
        // than null.
        return Ids(document).Count;
    }

    public static IReadOnlyList<string> Captions(string path)
    {
        IReadOnlyList<string> texts = SlideTexts(path);
        List<string> captions = new(texts.Count);
        for (int i = 0; i < texts.Count; i++)
        {
            string first = FirstLine(texts[i]);
            // Numbering starts at 1 and uses the current culture's digits.
            string number = (i + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
            // For example, a second slide whose first non-empty line is Welcome gives "Slide 2 -
            // Welcome", and a second slide with no text gives just "Slide 2".
            captions.Add(first.Length == 0 ? "Slide " + number : "Slide " + number + " - " + first);
        }
        return captions;
    }

    public static IReadOnlyList<string> SlideTexts(string path)
    {
        using PresentationDocument document = PresentationDocument.Open(path, false);
        List<string> texts = new();
        foreach (P.SlideId id in Ids(document))
        {
            SlidePart part = (SlidePart)document.PresentationPart!.GetPartById(id.RelationshipId!);
            texts.Add(JoinText(part));
        }
        return texts;
    }

    public static SlidePart Slide(PresentationDocument document, int index)
    {
        List<P.SlideId> ids = Ids(document);
        // Out-of-range indexes throw here, so callers such as InsertFrom fail before anything is
        // added.
        if (index < 0 || index >= ids.Count) throw new ArgumentOutOfRangeException(nameof(index));
        return (SlidePart)document.PresentationPart!.GetPartById(ids[index].RelationshipId!);
    }

    public static bool Delete(string path, int index)
    {
        using PresentationDocument document = PresentationDocument.Open(path, true);
        List<P.SlideId> ids = Ids(document);
        // Deleting the only remaining slide, or using a bad index, returns false instead of
        // throwing, unlike Duplicate and Slide.
        if (ids.Count <= 1 || index < 0 || index >= ids.Count) return false;
        P.SlideId id = ids[index];
        SlidePart part = (SlidePart)document.PresentationPart!.GetPartById(id.RelationshipId!);
        // The list entry is detached before its part is deleted, and the Save call then writes the
        // shortened list.
        id.Remove();
        document.PresentationPart.DeletePart(part);
        document.PresentationPart.Presentation.Save();
        return true;
    }

    public static void Duplicate(string path, int index)
    {
        using PresentationDocument document = PresentationDocument.Open(path, true);
        PresentationPart presentation = document.PresentationPart!;
        List<P.SlideId> ids = Ids(document);
        if (index < 0 || index >= ids.Count) throw new ArgumentOutOfRangeException(nameof(index));

        SlidePart source = (SlidePart)presentation.GetPartById(ids[index].RelationshipId!);
        // The copy gets the source's raw XML unchanged, so its r:id references stay valid only
        // because the loop below re-links each child part under the same relationship id.
        SlidePart copy = presentation.AddNewPart<SlidePart>();
        using (Stream stream = source.GetStream())
            copy.FeedData(stream);
        // Layout and picture parts are linked to the copy rather than re-created, and the notes
        // slide is left off so the duplicate has no notes.
        foreach (IdPartPair pair in source.Parts)
            if (pair.OpenXmlPart is not NotesSlidePart)
                copy.AddPart(pair.OpenXmlPart, pair.RelationshipId);
        foreach (ExternalRelationship relationship in source.ExternalRelationships)
            copy.AddExternalRelationship(relationship.RelationshipType, relationship.Uri, relationship.Id);

        P.SlideId duplicate = new()
        {
            Id = NextId(ids),
            RelationshipId = presentation.GetIdOfPart(copy)
        };
        // The duplicate lands directly after its source.
        ids[index].InsertAfterSelf(duplicate);
        presentation.Presentation.Save();
    }

    /// <summary>Adds a full-page picture as a new slide right after <paramref name="afterIndex" />.</summary>
    public static void InsertPicture(string path, int afterIndex, byte[] image)
    {
        // The picture is checked before the file is opened for writing.
        if (image is null || image.Length == 0) throw new ArgumentException("The picture is empty.", nameof(image));
        using PresentationDocument document = PresentationDocument.Open(path, true);
        PresentationPart presentation = document.PresentationPart!;
        List<P.SlideId> ids = Ids(document);
        if (ids.Count == 0) throw new InvalidDataException("This PowerPoint has no slides.");
        // For example, with four slides an afterIndex of -5 becomes 0 and 99 becomes 3, so the
        // picture never goes before the first slide.
        int after = Math.Clamp(afterIndex, 0, ids.Count - 1);

        // The new slide reuses the first slide's layout, whatever layout the neighbouring slides
        // use.
        SlidePart template = (SlidePart)presentation.GetPartById(ids[0].RelationshipId!);
        SlideLayoutPart? layout = template.SlideLayoutPart;
        SlidePart slide = presentation.AddNewPart<SlidePart>();
        if (layout is not null) slide.AddPart(layout);
        string relationship = AddImage(slide, image);
        long width = SlideWidth(document);
        long height = SlideHeight(document);
        // MasterColorMapping makes the slide keep the master's colour scheme.
        slide.Slide = new P.Slide(
            new P.CommonSlideData(PictureTree(relationship, width, height)),
            new P.ColorMapOverride(new MasterColorMapping()));
        slide.Slide.Save();

        P.SlideId inserted = new() { Id = NextId(ids), RelationshipId = presentation.GetIdOfPart(slide) };
        ids[after].InsertAfterSelf(inserted);
        presentation.Presentation.Save();
    }

    /// <summary>Copies one slide, with its own art, into another deck right after <paramref name="afterIndex" />.</summary>
    public static void InsertFrom(string sourcePath, int sourceIndex, string destinationPath, int afterIndex)
    {
        using PresentationDocument source = PresentationDocument.Open(sourcePath, false);
        using PresentationDocument destination = PresentationDocument.Open(destinationPath, true);
        SlidePart original = Slide(source, sourceIndex);
        PresentationPart presentation = destination.PresentationPart!;
        List<P.SlideId> ids = Ids(destination);
        if (ids.Count == 0) throw new InvalidDataException("This PowerPoint has no slides.");
        int after = Math.Clamp(afterIndex, 0, ids.Count - 1);

        SlidePart copy = presentation.AddNewPart<SlidePart>();
        // The XML is read as text so the image relationship ids can be rewritten before the copy
        // receives it.
        string xml;
        using (Stream stream = original.GetStream())
        using (StreamReader reader = new(stream, System.Text.Encoding.UTF8, true))
            xml = reader.ReadToEnd();
        foreach (IdPartPair pair in original.Parts)
        {
            // The source layout is not carried over; the destination's first-slide layout is
            // attached further down instead.
            if (pair.OpenXmlPart is SlideLayoutPart or NotesSlidePart) continue;
            if (pair.OpenXmlPart is not ImagePart image)
            {
                // Charts and media cannot travel along, but the rest of the slide still does.
                SimpleFileLogger.LogWarning("A part of the copied slide was left out because it is not a picture. " + pair.OpenXmlPart.GetType().Name + " in " + sourcePath);
                continue;
            }
            // The clone asks for the original relationship id, but the id actually given is read
            // back and used for the swap.
            ImagePart clone = copy.AddImagePart(image.ContentType, pair.RelationshipId);
            using (Stream stream = image.GetStream())
                clone.FeedData(stream);
            string cloneId = copy.GetIdOfPart(clone);
            // Relationship ids are swapped as whole quoted attribute values, so an id such as rId1
            // is never matched inside rId10. The clones keep their original ids, so a cloned id
            // never equals another original id that has not been replaced yet.
            xml = xml.Replace("\"" + pair.RelationshipId + "\"", "\"" + cloneId + "\"", StringComparison.Ordinal);
        }
        // External links such as hyperlinks keep their ids, which the copied XML already refers
        // to.
        foreach (ExternalRelationship relationship in original.ExternalRelationships)
            copy.AddExternalRelationship(relationship.RelationshipType, relationship.Uri, relationship.Id);
        // The copy receives the XML only after every image has been cloned and its id swapped.
        using (MemoryStream stream = new(System.Text.Encoding.UTF8.GetBytes(xml)))
            copy.FeedData(stream);
        SlideLayoutPart? layout = ((SlidePart)presentation.GetPartById(ids[0].RelationshipId!)).SlideLayoutPart;
        if (layout is not null) copy.AddPart(layout);

        P.SlideId inserted = new() { Id = NextId(ids), RelationshipId = destination.PresentationPart!.GetIdOfPart(copy) };
        ids[after].InsertAfterSelf(inserted);
        destination.PresentationPart.Presentation.Save();
    }

    /// <summary>Puts a picture behind whatever the slide already shows.</summary>
    public static void SetBackground(string path, int index, byte[] image)
    {
        if (image is null || image.Length == 0) throw new ArgumentException("The picture is empty.", nameof(image));
        using PresentationDocument document = PresentationDocument.Open(path, true);
        SlidePart slide = Slide(document, index);
        string relationship = AddImage(slide, image);
        if (slide.Slide?.CommonSlideData is not { } art)
            throw new InvalidDataException("This slide has no drawing.");
        // Any existing background is removed first so the slide ends up with exactly one.
        art.GetFirstChild<P.Background>()?.Remove();
        // Position 0 matters because the background must be the first child of the slide's common
        // data, ahead of the shape tree.
        art.InsertAt(new P.Background(new P.BackgroundProperties(
            new BlipFill(new Blip { Embed = relationship }, new Stretch(new FillRectangle())),
            new EffectList())), 0);
        slide.Slide.Save();
    }

    /// <summary>The slides, in order, as they appear in the deck's own document order.</summary>
    private static List<P.SlideId> Ids(PresentationDocument document)
        => document.PresentationPart?.Presentation?.SlideIdList?.Elements<P.SlideId>().ToList() ?? [];

    private static uint NextId(IReadOnlyList<P.SlideId> ids)
    {
        // Slide ids in PresentationML start at 256, so an empty list gives 256.
        uint next = 256;
        foreach (P.SlideId id in ids)
        {
            uint value = id.Id?.Value ?? 0;
            // A missing id counts as 0. For example, ids 256, 300 and 257 give 301, so the new id
            // is always above the current highest.
            if (value >= next) next = value + 1;
        }
        return next;
    }

    private static string AddImage(SlidePart slide, byte[] image)
    {
        // Only the JPEG start bytes FF D8 are checked, and anything else is stored as a PNG part.
        bool jpeg = image.Length >= 2 && image[0] == 0xFF && image[1] == 0xD8;
        ImagePart part = slide.AddImagePart(jpeg ? ImagePartType.Jpeg : ImagePartType.Png);
        using MemoryStream stream = new(image);
        part.FeedData(stream);
        return slide.GetIdOfPart(part);
    }

    /// <summary>
    /// Missing sizes fall back to the 16:9 widescreen default in EMUs, 13.333 by 7.5 inches.
    /// </summary>
    private static long SlideWidth(PresentationDocument document)
        => document.PresentationPart?.Presentation?.SlideSize?.Cx?.Value is { } w ? w : 12192000;

    private static long SlideHeight(PresentationDocument document)
        => document.PresentationPart?.Presentation?.SlideSize?.Cy?.Value is { } h ? h : 6858000;

    private static P.ShapeTree PictureTree(string relationship, long width, long height)
    {
        // The tree holds the required group properties with drawing id 1 and a single picture with
        // id 2. The picture is placed at the origin and stretched to the full slide size, so it
        // covers the whole page.
        P.ShapeTree tree = new(
            new P.NonVisualGroupShapeProperties(
                new P.NonVisualDrawingProperties { Id = 1U, Name = "" },
                new P.NonVisualGroupShapeDrawingProperties(),
                new P.ApplicationNonVisualDrawingProperties()),
            new P.GroupShapeProperties(new TransformGroup()),
            new P.Picture(
                new P.NonVisualPictureProperties(
                    new P.NonVisualDrawingProperties { Id = 2U, Name = "Background" },
                    new P.NonVisualPictureDrawingProperties(new PictureLocks { NoChangeAspect = true }),
                    new P.ApplicationNonVisualDrawingProperties()),
                new P.BlipFill(
                    new Blip { Embed = relationship },
                    new Stretch(new FillRectangle())),
                new P.ShapeProperties(
                    new Transform2D(new Offset { X = 0L, Y = 0L }, new Extents { Cx = width, Cy = height }),
                    new PresetGeometry(new AdjustValueList()) { Preset = ShapeTypeValues.Rectangle })));
        return tree;
    }

    private static string JoinText(SlidePart slide)
    {
        System.Text.StringBuilder text = new();
        // Every text run is read in document order, so words split across runs in one paragraph
        // still come out on separate lines.
        foreach (Text run in slide.Slide!.Descendants<Text>())
        {
            // For example, the runs "  Hello", "" and "World " give "Hello\nWorld".
            string value = run.Text?.Trim() ?? string.Empty;
            if (value.Length == 0) continue;
            if (text.Length > 0) text.Append('\n');
            text.Append(value);
        }
        return text.ToString();
    }

    private static string FirstLine(string text)
    {
        foreach (string line in text.Split('\n'))
        {
            string value = line.Trim();
            // Only the first non-blank line is used, and it is cut to 80 characters.
            if (value.Length > 0) return value.Length > 80 ? value[..80] : value;
        }
        return string.Empty;
    }
}
