/*
 * Turns measured text widths and fixed heights into boxes for one sermon row, stacked top to
 * bottom. The heading sits beside the remove button. Passage and Topical rows then get a reference
 * caption and line and a body caption. Every kind then gets a body field with a microphone to its
 * right. Last come a cross-reference line for Passage, or the picture button and title for Scene.
 * Place depends only on its Input; AnyOverlap checks the resulting Plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineZo;

// Geometry for one sermon line as the pastor sees it. Every part that belongs to a line is
// named here once, so a collision between any two of them is a testable property.
public static class SermonFormatRowLayout
{
    /// <summary>
    /// Caption and button widths are measured by the caller; the height and gap defaults equal the
    /// values the row editor passes.
    /// </summary>
    public sealed class Input
    {
        public SermonFormatRowKind Kind { get; init; }
        public int Width { get; init; }
        public int LabelHeight { get; init; } = 24;
        public int LineHeight { get; init; } = 32;
        public int MultilineHeight { get; init; } = 64;
        public int ButtonHeight { get; init; } = 36;
        public int Gap { get; init; } = 8;
        public int HeadingTextWidth { get; init; }
        public int RemoveWidth { get; init; }
        public int ReferenceTextWidth { get; init; }
        public int BodyTextWidth { get; init; }
        public int ExtraTextWidth { get; init; }
        public int MicWidth { get; init; }
        public int PictureWidth { get; init; }
    }

    /// <summary>
    /// A box left at default is empty, meaning the part is absent for this kind; Height is where
    /// the lowest part ends.
    /// </summary>
    public sealed class Plan
    {
        public SermonEntrySectionLayout.Box Heading { get; init; }
        public SermonEntrySectionLayout.Box Remove { get; init; }
        public SermonEntrySectionLayout.Box ReferenceLabel { get; init; }
        public SermonEntrySectionLayout.Box ReferenceField { get; init; }
        public SermonEntrySectionLayout.Box BodyLabel { get; init; }
        public SermonEntrySectionLayout.Box BodyField { get; init; }
        public SermonEntrySectionLayout.Box Mic { get; init; }
        public SermonEntrySectionLayout.Box ExtraLabel { get; init; }
        public SermonEntrySectionLayout.Box ExtraField { get; init; }
        public SermonEntrySectionLayout.Box PictureButton { get; init; }
        public SermonEntrySectionLayout.Box PictureTitle { get; init; }
        public int Height { get; init; }

        public IEnumerable<SermonEntrySectionLayout.Box> Parts()
        {
            var boxes = new[] { Heading, Remove, ReferenceLabel, ReferenceField, BodyLabel, BodyField, Mic, ExtraLabel, ExtraField, PictureButton, PictureTitle };
            foreach (var box in boxes) if (!box.IsEmpty) yield return box;
        }
    }

    public static Plan Place(Input input)
    {
        // Width is at least 1, the gap at least 0, and the remove strip no wider than the row, so
        // contentWidth can't go negative.
        int width = Math.Max(input.Width, 1);
        int gap = Math.Max(0, input.Gap);
        int removeWidth = Clamp(input.RemoveWidth, 0, width);
        int contentWidth = width - removeWidth;

        // The heading keeps at least 1 pixel and stops a gap short of the remove button; with no
        // remove button it may span the row.
        int headingWidth = Math.Min(Math.Max(input.HeadingTextWidth, 1), Math.Max(1, removeWidth == 0 ? width : contentWidth - gap));
        // Centres the heading against the button height: with 36 and 24 it sits at y 6.
        var heading = new SermonEntrySectionLayout.Box(0, Math.Max(0, (input.ButtonHeight - input.LabelHeight) / 2), headingWidth, input.LabelHeight);
        // The remove button sits flush right, e.g. at x 840 for width 960 and remove width 120.
        var remove = removeWidth == 0 ? default : new SermonEntrySectionLayout.Box(contentWidth, 0, removeWidth, input.ButtonHeight);
        // Content starts a gap below whichever of heading and remove button reaches lower.
        int y = Math.Max(heading.Bottom, remove.IsEmpty ? 0 : remove.Bottom) + gap;

        var referenceLabel = default(SermonEntrySectionLayout.Box);
        var referenceField = default(SermonEntrySectionLayout.Box);
        var bodyLabel = default(SermonEntrySectionLayout.Box);
        var bodyField = default(SermonEntrySectionLayout.Box);
        var mic = default(SermonEntrySectionLayout.Box);
        var extraLabel = default(SermonEntrySectionLayout.Box);
        var extraField = default(SermonEntrySectionLayout.Box);
        var picture = default(SermonEntrySectionLayout.Box);
        var pictureTitle = default(SermonEntrySectionLayout.Box);

        bool passage = input.Kind == SermonFormatRowKind.Passage || input.Kind == SermonFormatRowKind.Topical;
        if (passage) {
            referenceLabel = Caption(0, y, width, input.ReferenceTextWidth, input.LabelHeight);
            y = referenceLabel.Bottom + gap;
            referenceField = new SermonEntrySectionLayout.Box(0, y, width, input.LineHeight);
            y = referenceField.Bottom + gap;
        }
        // Together with the passage flag this limits the body caption to Passage and Topical;
        // Slide and Scene put their body field directly under the heading.
        if (input.Kind != SermonFormatRowKind.Slide && input.Kind != SermonFormatRowKind.Scene && passage) {
            bodyLabel = Caption(0, y, width, input.BodyTextWidth, input.LabelHeight);
            y = bodyLabel.Bottom + gap;
        }
        var body = Body(y, width, input.MicWidth, input.MultilineHeight, input.ButtonHeight, gap);
        bodyField = body.Field;
        mic = body.Mic;
        y = Math.Max(bodyField.Bottom, mic.Bottom) + gap;

        if (input.Kind == SermonFormatRowKind.Passage)
        {
            extraLabel = Caption(0, y, width, input.ExtraTextWidth, input.LabelHeight);
            y = extraLabel.Bottom + gap;
            extraField = new SermonEntrySectionLayout.Box(0, y, width, input.LineHeight);
            y = extraField.Bottom;
        }
        else if (input.Kind == SermonFormatRowKind.Scene)
        {
            // The picture button keeps between 1 pixel and the row width; the title takes what
            // remains after a gap, centred against the button, and is omitted when nothing is
            // left.
            int buttonWidth = Clamp(input.PictureWidth, 1, width);
            picture = new SermonEntrySectionLayout.Box(0, y, buttonWidth, input.ButtonHeight);
            int labelX = buttonWidth + gap;
            int labelWidth = Math.Max(0, width - labelX);
            pictureTitle = labelWidth == 0 ? default : new SermonEntrySectionLayout.Box(labelX, y + Math.Max(0, (input.ButtonHeight - input.LabelHeight) / 2), labelWidth, input.LabelHeight);
            y = picture.Bottom;
        }
        else
        {
            // Slide and Topical rows end at the body, so the gap added after it is taken back.
            y -= gap;
        }

        return new Plan
        {
            Heading = heading,
            Remove = remove,
            ReferenceLabel = referenceLabel,
            ReferenceField = referenceField,
            BodyLabel = bodyLabel,
            BodyField = bodyField,
            Mic = mic,
            ExtraLabel = extraLabel,
            ExtraField = extraField,
            PictureButton = picture,
            PictureTitle = pictureTitle,
            Height = y
        };
    }

    /// <summary>
    /// Compares each pair of non-empty parts once and returns at the first overlap.
    /// </summary>
    public static bool AnyOverlap(Plan plan)
    {
        var parts = plan.Parts().ToList();
        for (int index = 0; index < parts.Count; index++)
            for (int other = index + 1; other < parts.Count; other++)
                if (parts[index].Overlaps(parts[other])) return true;
        return false;
    }

    static SermonEntrySectionLayout.Box Caption(int x, int y, int width, int textWidth, int height) =>
        new SermonEntrySectionLayout.Box(x, y, Clamp(Math.Max(textWidth, 1), 1, width), height);

    /// <summary>
    /// The microphone takes its requested width, capped so 40 pixels remain, and the field fills
    /// the rest less the gap: width 960, mic 120, gap 8 gives field 832 and mic at x 840.
    /// </summary>
    static (SermonEntrySectionLayout.Box Field, SermonEntrySectionLayout.Box Mic) Body(int y, int width, int micWidth, int fieldHeight, int buttonHeight, int gap)
    {
        int mic = Clamp(micWidth, 1, Math.Max(1, width - 40));
        int field = width - mic - gap;
        // A field under 40 pixels takes half the row (at least 40) and the mic shrinks to the
        // remainder: width 100, mic 120, gap 8 gives mic 60 and field 32, then field 50 and mic
        // 42.
        if (field < 40) { field = Math.Max(40, width / 2); mic = Math.Max(1, width - field - gap); }
        return (new SermonEntrySectionLayout.Box(0, y, field, fieldHeight), new SermonEntrySectionLayout.Box(field + gap, y, mic, buttonHeight));
    }

    /// <summary>
    /// Returns min when min exceeds max; every call here passes a max of at least its min.
    /// </summary>
    static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(value, max));
}
