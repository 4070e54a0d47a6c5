/*
 * Computes a non-overlapping set of named rectangles for the add-item panel, working top to bottom
 * with one y cursor that each section moves down. Arrange places a title, the main kind buttons, a
 * "more items" label and its buttons, a description label, the detail fields for the selected kind
 * and two action buttons, in that order. Buttons go through Flow, which wraps them into rows.
 * Fields go through Stack, which puts one per line with an optional caption box above. FieldNames
 * and LabelKey decide which fields and captions appear, and AnyOverlap can check the finished
 * list.
 */
using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>One control rectangle inside the add-item panel (design space, before DPI scaling).</summary>
public readonly record struct WorshipAddBox(string Name, int X, int Y, int Width, int Height)
{
    /// <summary>
    /// Edges are half-open, so boxes that only share an edge do not intersect: X=0 Width=10 against
    /// X=10 gives 10 &lt; 10, which is false.
    /// </summary>
    public bool Intersects(WorshipAddBox other)
    {
        return X < other.X + other.Width
               && other.X < X + Width
               && Y < other.Y + other.Height
               && other.Y < Y + Height;
    }
}

/// <summary>
/// Lays out type buttons and detail fields in panel coordinates so nothing overlaps or
/// runs off the side.
/// </summary>
public static class WorshipAddItemLayout
{
    /// <summary>
    /// buttonWidth is an optional measure for each control name; when it is null, every button uses
    /// its section's minimum width. The returned boxes are in placement order.
    /// </summary>
    public static IReadOnlyList<WorshipAddBox> Arrange(
        int panelWidth,
        float scale,
        IReadOnlyList<string> mainKinds,
        IReadOnlyList<string> moreKinds,
        string selectedKind,
        int descriptionHeight,
        Func<string, int> buttonWidth = null)
    {
        // Panels narrower than 280 are laid out as if they were 280 wide, so boxes can extend past
        // a smaller panel.
        int innerWidth = Math.Max(280, panelWidth);
        // Scales below 1 are raised to 1, and each size below has a floor. At scale 1, gap is 8,
        // buttons are 48, "more" buttons 36 and fields 32; at scale 1.5, gap becomes 12 and
        // buttons 72.
        float s = scale < 1f ? 1f : scale;
        int gap = Math.Max(8, (int)Math.Round(8 * s));
        int buttonHeight = Math.Max(44, (int)Math.Round(48 * s));
        int moreHeight = Math.Max(32, (int)Math.Round(36 * s));
        int fieldHeight = Math.Max(28, (int)Math.Round(32 * s));
        var boxes = new List<WorshipAddBox>();

        int y = gap;
        boxes.Add(new WorshipAddBox("LabelAddTitle", gap, y, innerWidth - gap * 2, Math.Max(24, (int)Math.Round(28 * s))));
        y = boxes[^1].Y + boxes[^1].Height + gap;

        // A null or empty main list falls back to the default kinds.
        IReadOnlyList<string> main = mainKinds is { Count: > 0 } ? mainKinds : WorshipItemKinds.DefaultMain;
        y = Flow(boxes, Names(main, "ButtonKind"), innerWidth, y, gap, Math.Max(120, (int)Math.Round(150 * s)), buttonHeight, buttonWidth);

        boxes.Add(new WorshipAddBox("LabelMoreItems", gap, y, innerWidth - gap * 2, moreHeight));
        y += moreHeight + gap;
        IReadOnlyList<string> more = moreKinds ?? Array.Empty<string>();
        y = Flow(boxes, Names(more, "ButtonKind"), innerWidth, y, gap, Math.Max(96, (int)Math.Round(120 * s)), moreHeight, buttonWidth);

        // The description is never shorter than a field, even when the caller passes 0 or a
        // negative height.
        int descHeight = Math.Max(fieldHeight, descriptionHeight);
        boxes.Add(new WorshipAddBox("LabelTypeDetail", gap, y, innerWidth - gap * 2, descHeight));
        y += descHeight + gap;

        // The selected kind picks which detail fields Stack lays out; caption labels are 22 high
        // at scale 1.
        string kind = WorshipItemKinds.Normalize(selectedKind);
        y = Stack(boxes, FieldNames(kind), innerWidth, y, gap, fieldHeight, Math.Max(20, (int)Math.Round(22 * s)));

        // The two action buttons have a 200 minimum width at scale 1, so on a 280 panel (264
        // usable) the second ends at 416 > 272 and wraps onto its own row.
        y = Flow(boxes, new[] { "ButtonProgramSupport", "ButtonAddThis" }, innerWidth, y, gap, Math.Max(160, (int)Math.Round(200 * s)), buttonHeight, buttonWidth);

        return boxes;
    }

    /// <summary>
    /// Compares every pair once; null, empty and single-box lists report no overlap.
    /// </summary>
    public static bool AnyOverlap(IReadOnlyList<WorshipAddBox> boxes)
    {
        if (boxes is null)
        {
            return false;
        }

        for (int i = 0; i < boxes.Count; i++)
        {
            for (int j = i + 1; j < boxes.Count; j++)
            {
                if (boxes[i].Intersects(boxes[j]))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Every kind, including unknown ones that start from an empty list, ends with TextNote and
    /// TextTime, and all but Fade also get TextDuration. Song, for example, gives ComboSongs,
    /// ComboArrangements, TextSongKey, TextNote, TextTime, TextDuration.
    /// </summary>
    public static IReadOnlyList<string> FieldNames(string kind)
    {
        string k = WorshipItemKinds.Normalize(kind);
        var names = k switch
        {
            WorshipItemKinds.Song => new List<string> { "ComboSongs", "ComboArrangements", "TextSongKey" },
            WorshipItemKinds.Scripture => new List<string> { "TextScripture", "TextTranslation", "ComboSpeaker" },
            WorshipItemKinds.PowerPoint => new List<string> { "ButtonPickPowerPoint", "TextFilePath", "TextSlideStart", "CheckSlideLoop" },
            WorshipItemKinds.Video => new List<string> { "TextVideoLink", "CheckVideoPermission", "ButtonVideoMux", "ComboVideoMux", "TextVideoLicense", "TextVideoTrimStart", "TextVideoTrimEnd", "ButtonVideoLibrary", "CheckVideoUsb", "CheckVideoLive" },
            WorshipItemKinds.TextSlide => new List<string> { "TextSlideHeading", "TextSlideBody" },
            WorshipItemKinds.Image => new List<string> { "ButtonPickImage", "TextFilePath", "TextImageSeconds" },
            WorshipItemKinds.Pdf => new List<string> { "ButtonPickPdf", "TextFilePath", "TextPdfPages" },
            WorshipItemKinds.Audio => new List<string> { "ButtonPickAudio", "TextFilePath", "CheckAudioOver" },
            WorshipItemKinds.WebPage => new List<string> { "TextWebUrl", "CheckWebRefresh" },
            WorshipItemKinds.Camera => new List<string> { "TextCameraSource", "ComboCameraType", "CheckCameraAudio", "ButtonTestCamera" },
            WorshipItemKinds.Countdown => new List<string> { "TextCountdown", "TextCountdownMessage" },
            WorshipItemKinds.Message => new List<string> { "TextMessage", "TextMessageSeconds" },
            WorshipItemKinds.Header => new List<string> { "TextHeaderHeading" },
            WorshipItemKinds.Placeholder => new List<string> { "TextPlaceholderWhat", "TextPlaceholderWho" },
            WorshipItemKinds.Moment => new List<string> { "TextMomentName", "TextMomentDescription" },
            WorshipItemKinds.Fade => new List<string> { "ComboFadeColor", "NumericFadeSeconds" },
            _ => new List<string>(),
        };

        if (k == WorshipItemKinds.Fade)
        {
            names.Add("TextNote");
            names.Add("TextTime");
        }
        else
        {
            names.Add("TextNote");
            names.Add("TextTime");
            names.Add("TextDuration");
        }

        return names;
    }

    /// <summary>
    /// Keeps the input order and any duplicates, so one button name is made per kind given.
    /// </summary>
    private static IReadOnlyList<string> Names(IReadOnlyList<string> kinds, string prefix)
    {
        var list = new List<string>();
        foreach (string? kind in kinds)
        {
            list.Add(prefix + WorshipItemKinds.Normalize(kind));
        }

        return list;
    }

    /// <summary>True when this field needs a small caption above it in the add form.</summary>
    public static bool ShowsCaption(string controlName)
    {
        // Stack adds a box named "Label" plus the control name above each field for which this is
        // true.
        return LabelKey(controlName).Length > 0;
    }

    /// <summary>Maps a control name to the string key for its caption.</summary>
    public static string LabelKey(string controlName)
    {
        // Unlisted names, such as check boxes and pick or test buttons, map to an empty key and so
        // get no caption.
        return controlName switch
        {
            "ComboSongs" => "Worship_SongList",
            "ComboArrangements" => "Worship_Arrangement",
            "TextSongKey" => "Worship_LabelKey",
            "TextScripture" => "Worship_Scripture",
            "TextTranslation" => "Worship_LabelTranslation",
            "ComboSpeaker" => "Worship_LabelReader",
            "TextFilePath" => "Worship_LabelFile",
            "TextSlideStart" => "Worship_LabelSlideStart",
            "TextDuration" => "Worship_LabelDuration",
            "TextHeaderHeading" or "TextSlideHeading" => "Worship_LabelHeading",
            "TextSlideBody" => "Worship_LabelBody",
            "TextImageSeconds" => "Worship_LabelSeconds",
            "TextPdfPages" => "Worship_LabelPages",
            "TextWebUrl" => "Worship_LabelUrl",
            "TextCameraSource" => "Worship_LabelCameraSource",
            "ComboCameraType" => "Worship_LabelCameraType",
            "TextCountdown" => "Worship_LabelCountdown",
            "TextCountdownMessage" => "Worship_LabelCountdownMessage",
            "TextMessage" => "Worship_LabelMessage",
            "TextMessageSeconds" => "Worship_LabelShowFor",
            "TextPlaceholderWhat" => "Worship_LabelWhat",
            "TextPlaceholderWho" => "Worship_LabelWho",
            "TextMomentName" => "Worship_LabelMomentName",
            "TextMomentDescription" => "Worship_LabelMomentNote",
            "ComboFadeColor" => "Worship_LabelFadeColor",
            "NumericFadeSeconds" => "Worship_LabelFadeSeconds",
            "TextNote" => "Worship_Note",
            "TextTime" => "Worship_Time",
            "TextVideoLink" => "Worship_LabelVideoLink",
            "TextVideoLicense" => "Worship_LabelVideoLicense",
            "TextVideoTrimStart" => "Worship_LabelTrimStart",
            "TextVideoTrimEnd" => "Worship_LabelTrimEnd",
            "ComboVideoMux" => "Worship_LabelMux",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Places buttons left to right and starts a new row when the next one would cross innerRight.
    /// With width 400, gap 8 and button width 150, x goes 8, then 166; the third button would end
    /// at 474 &gt; 392, so it wraps to x=8 one row lower.
    /// </summary>
    private static int Flow(
        List<WorshipAddBox> boxes,
        IReadOnlyList<string> names,
        int width,
        int y,
        int gap,
        int buttonWidth,
        int buttonHeight,
        Func<string, int> measured)
    {
        int x = gap;
        int rowHeight = 0;
        int innerRight = width - gap;
        int maxWidth = width - gap * 2;
        foreach (string name in names)
        {
            // A measured width can widen a button but never make it narrower than buttonWidth.
            int desired = measured?.Invoke(name) ?? buttonWidth;
            int w = Math.Max(buttonWidth, desired);
            // Clamping to the usable width keeps one long button from running past the right edge.
            if (w > maxWidth)
            {
                w = maxWidth;
            }

            // The x > gap test lets the first button in a row stay even when it fills the row, so
            // an empty row is never produced.
            if (x > gap && x + w > innerRight)
            {
                y += rowHeight + gap;
                x = gap;
                rowHeight = 0;
            }

            boxes.Add(new WorshipAddBox(name, x, y, w, buttonHeight));
            x += w + gap;
            rowHeight = Math.Max(rowHeight, buttonHeight);
        }

        // With no names, nothing was placed and y comes back unchanged.
        return names.Count > 0 ? y + rowHeight + gap : y;
    }

    private static int Stack(
        List<WorshipAddBox> boxes,
        IReadOnlyList<string> names,
        int width,
        int y,
        int gap,
        int height,
        int labelHeight)
    {
        int x = gap;
        int w = width - gap * 2;
        foreach (string name in names)
        {
            // The caption sits only 2 units above its field, not a full gap.
            if (ShowsCaption(name))
            {
                boxes.Add(new WorshipAddBox("Label" + name, x, y, w, labelHeight));
                y += labelHeight + 2;
            }

            // These three fields get double height, for example 64 at scale 1.
            int boxHeight = name is "TextSlideBody" or "TextMomentDescription" or "TextMessage" ? height * 2 : height;
            boxes.Add(new WorshipAddBox(name, x, y, w, boxHeight));
            y += boxHeight + gap;
        }

        return y;
    }
}
