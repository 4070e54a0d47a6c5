/*
 * Computes vertical layouts for form sections as integer boxes that all start at X 0. Each block
 * builder takes a top position and returns a Block of label, field, button and list boxes plus its
 * bottom edge. Stack chains builders so each block starts one Gap below the previous bottom. The
 * format methods combine headings, row lists and labeled fields into a FormatPlan whose Height is
 * the last block's bottom. AnyOverlap checks blocks pairwise for intersecting parts.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

public static class SermonEntrySectionLayout
{
    /// <summary>
    /// A negative gap counts as zero, so a following block never starts above the previous bottom;
    /// Advance(100, -5) gives 100.
    /// </summary>
    public static int Advance(int bottom, int gap) => bottom + Math.Max(0, gap);

    public static Block LabeledField(int top, Metrics metrics, int labelTextWidth, int buttonWidth, bool multiline)
    {
        // The label is clamped here and later raised to at least 1, so the label box is never
        // empty.
        var label = Clamp(labelTextWidth, 0, metrics.ContentWidth);
        var fieldHeight = multiline ? metrics.MultilineHeight : metrics.LineHeight;
        var fieldTop = top + metrics.LabelHeight + metrics.FieldGap;
        var fieldWidth = metrics.ContentWidth;
        var button = default(Box);

        // Example with ContentWidth 400, button 100 and Gap 12: available is 288, which is at
        // least 80, so the field is 288 wide and the button sits at X 300. With ContentWidth 150,
        // available is 38, so the field becomes Max(40, 75) = 75 and the button shrinks to 63 at X
        // 87.
        if (buttonWidth > 0)
        {
            var actual = Clamp(buttonWidth, 1, metrics.ContentWidth);
            var available = metrics.ContentWidth - actual - metrics.Gap;
            fieldWidth = available >= 80 ? available : Math.Max(40, metrics.ContentWidth / 2);
            // The button width is recomputed from what the field leaves, so field, gap and button
            // add up to the content width in the fallback case too.
            actual = Math.Max(1, metrics.ContentWidth - fieldWidth - metrics.Gap);
            button = new Box(fieldWidth + metrics.Gap, fieldTop, actual, metrics.ButtonHeight);
        }

        // The block ends at whichever is lower, the field or the button. A 36-high button beside a
        // 32-high single-line field sets the bottom to fieldTop + 36.
        var bottom = fieldTop + fieldHeight;
        if (!button.IsEmpty && button.Bottom > bottom)
            bottom = button.Bottom;

        return new Block
        {
            Label = new Box(0, top, Math.Max(label, 1), metrics.LabelHeight),
            Field = new Box(0, fieldTop, fieldWidth, fieldHeight),
            Button = button,
            Bottom = bottom
        };
    }

    public static Block Heading(int top, Metrics metrics, int labelTextWidth, int buttonWidth)
    {
        // A zero button width means a label-only heading; negative widths clamp to zero too.
        var button = Clamp(buttonWidth, 0, metrics.ContentWidth);
        var label = Clamp(Math.Max(labelTextWidth, 1), 1, metrics.ContentWidth);
        if (button == 0)
        {
            return new Block
            {
                Label = new Box(0, top, label, metrics.LabelHeight),
                Bottom = top + metrics.LabelHeight
            };
        }

        // If label, gap and button fit on one line, they sit side by side and the label is centred
        // against the button: (36 - 24) / 2 = 6 with the default metrics.
        if (label + metrics.Gap + button <= metrics.ContentWidth)
        {
            var labelTop = top + Math.Max(0, (metrics.ButtonHeight - metrics.LabelHeight) / 2);
            return new Block
            {
                Label = new Box(0, labelTop, label, metrics.LabelHeight),
                Button = new Box(label + metrics.Gap, top, button, metrics.ButtonHeight),
                Bottom = top + Math.Max(metrics.ButtonHeight, metrics.LabelHeight)
            };
        }

        // Otherwise the button wraps below the label, separated by FieldGap.
        var labelBox = new Box(0, top, label, metrics.LabelHeight);
        var buttonBox = new Box(0, labelBox.Bottom + metrics.FieldGap, button, metrics.ButtonHeight);
        return new Block { Label = labelBox, Button = buttonBox, Bottom = buttonBox.Bottom };
    }

    public static Block Rows(int top, Metrics metrics, int height)
    {
        // A negative height becomes 0, giving an empty List box that Parts skips.
        var actual = Math.Max(0, height);
        return new Block
        {
            List = new Box(0, top, metrics.ContentWidth, actual),
            Bottom = top + actual
        };
    }

    /// <summary>
    /// Every format starts its first block at top 0. The plan's Height is the last block's bottom,
    /// with no trailing gap.
    /// </summary>
    public static FormatPlan Points(Metrics metrics, int pointsLabel, int addWidth, int listHeight, int conclusionLabel, int micWidth) =>
        Stack(Heading(0, metrics, pointsLabel, addWidth), metrics, (top, m) => Rows(top, m, listHeight),
            (top, m) => LabeledField(top, m, conclusionLabel, micWidth, true));

    public static FormatPlan Expository(Metrics metrics, int passagesLabel, int addWidth, int listHeight) =>
        Stack(Heading(0, metrics, passagesLabel, addWidth), metrics, (top, m) => Rows(top, m, listHeight));

    public static FormatPlan Narrative(Metrics metrics, int scenesLabel, int addWidth, int listHeight, int lessonLabel, int micWidth) =>
        Stack(Heading(0, metrics, scenesLabel, addWidth), metrics, (top, m) => Rows(top, m, listHeight),
            (top, m) => LabeledField(top, m, lessonLabel, micWidth, true));

    public static FormatPlan Topical(Metrics metrics, int themeLabel, int passagesLabel, int addWidth, int listHeight, int summaryLabel, int micWidth) =>
        Stack(LabeledField(0, metrics, themeLabel, micWidth, false), metrics,
            (top, m) => Heading(top, m, passagesLabel, addWidth), (top, m) => Rows(top, m, listHeight),
            (top, m) => LabeledField(top, m, summaryLabel, micWidth, true));

    public static FormatPlan Series(Metrics metrics, int seriesLabel, int lookLabel, int graphicLabel, int browseWidth, int recapLabel, int messageLabel, int micWidth) =>
        Stack(LabeledField(0, metrics, seriesLabel, 0, false), metrics, (top, m) => LabeledField(top, m, lookLabel, browseWidth, false),
            (top, m) => LabeledField(top, m, graphicLabel, browseWidth, false), (top, m) => LabeledField(top, m, recapLabel, micWidth, true),
            (top, m) => LabeledField(top, m, messageLabel, micWidth, true));

    public static FormatPlan Devotional(Metrics metrics, int slidesLabel, int addWidth, int listHeight) =>
        Stack(Heading(0, metrics, slidesLabel, addWidth), metrics, (top, m) => Rows(top, m, listHeight));

    /// <summary>
    /// Pairwise over every non-empty part, including parts of the same block. Returns true at the
    /// first intersecting pair and false for no blocks.
    /// </summary>
    public static bool AnyOverlap(IEnumerable<Block> blocks)
    {
        var boxes = new List<Box>();
        foreach (var block in blocks) boxes.AddRange(block.Parts());
        for (var i = 0; i < boxes.Count; i++)
        {
            for (var j = i + 1; j < boxes.Count; j++)
            {
                if (boxes[i].Overlaps(boxes[j])) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The caller builds the first block; each later factory gets the advanced top. blocks[^1]
    /// always exists because the list starts with first.
    /// </summary>
    private static FormatPlan Stack(Block first, Metrics metrics, params Func<int, Metrics, Block>[] rest)
    {
        var blocks = new List<Block> { first };
        var top = Advance(first.Bottom, metrics.Gap);
        foreach (var factory in rest)
        {
            var block = factory(top, metrics);
            blocks.Add(block);
            top = Advance(block.Bottom, metrics.Gap);
        }
        return new FormatPlan(blocks, blocks[^1].Bottom);
    }

    private static int Clamp(int value, int min, int max)
    {
        // When the range is inverted, min wins; ContentWidth 0 with min 1 gives 1.
        if (max < min) return min;
        return Math.Min(Math.Max(value, min), max);
    }

    public readonly record struct Box(int X, int Y, int Width, int Height)
    {
        public int Right => X + Width;
        public int Bottom => Y + Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;
        /// <summary>
        /// Strict comparisons mean boxes that only share an edge do not overlap, and an empty box
        /// overlaps nothing.
        /// </summary>
        public bool Overlaps(Box other) => !IsEmpty && !other.IsEmpty && X < other.Right && other.X < Right && Y < other.Bottom && other.Y < Bottom;
    }

    public sealed class Block
    {
        /// <summary>
        /// Unset boxes keep zero width and height, so IsEmpty is true and Parts omits them.
        /// </summary>
        public Box Label { get; init; }
        public Box Field { get; init; }
        public Box Button { get; init; }
        public Box List { get; init; }
        public int Bottom { get; init; }

        public IEnumerable<Box> Parts()
        {
            if (!Label.IsEmpty) yield return Label;
            if (!Field.IsEmpty) yield return Field;
            if (!Button.IsEmpty) yield return Button;
            if (!List.IsEmpty) yield return List;
        }
    }

    public sealed class Metrics
    {
        /// <summary>
        /// ContentWidth has no default, so it stays 0 unless set, and widths clamped to it
        /// collapse.
        /// </summary>
        public int ContentWidth { get; init; }
        public int LabelHeight { get; init; } = 24;
        public int LineHeight { get; init; } = 32;
        public int MultilineHeight { get; init; } = 64;
        public int ButtonHeight { get; init; } = 36;
        public int Gap { get; init; } = 12;
        public int FieldGap { get; init; } = 4;
    }

    public sealed record FormatPlan(IReadOnlyList<Block> Blocks, int Height);
}
