using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Where a field lands: an editor box, raw pixels, or nothing at all yet.
/// </summary>
public sealed class SlideAnchor
{
    /// <summary>"box 1", "box 2", or "box 1-2".</summary>
    public string Box { get; init; } = string.Empty;

    /// <summary>
    /// X, Y, W and H are optional one by one, but they only place the field as a set; see
    /// HasPixels.
    /// </summary>
    public int? X { get; init; }

    public int? Y { get; init; }

    public int? W { get; init; }

    public int? H { get; init; }

    /// <summary>1-based line within repeated block layouts; 0 when not in a block.</summary>
    public int Line { get; init; }

    /// <summary>
    /// An empty Box string means no box was given.
    /// </summary>
    public bool HasBox => Box.Length > 0;

    /// <summary>
    /// All four values must be present. A field with only some of them set is not pixel-placed and,
    /// without a box, is not placed at all.
    /// </summary>
    public bool HasPixels => X.HasValue && Y.HasValue && W.HasValue && H.HasValue;

    /// <summary>
    /// A field with neither a box nor a full pixel rectangle is unplaced, the "nothing at all yet"
    /// case.
    /// </summary>
    public bool IsPlaced => HasBox || HasPixels;
}

/// <summary>An image slot declared inline under the image field that owns it.</summary>
public sealed class SlideImageSlot
{
    /// <summary>
    /// The slot name is what image references resolve against.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>Where the picture goes; "background" unless set.</summary>
    public string Placement { get; init; } = "background";

    /// <summary>
    /// When Aspect is empty, no aspect was set for this slot.
    /// </summary>
    public string Aspect { get; init; } = string.Empty;

    /// <summary>The editor field the prompt leans on to know what the picture is of.</summary>
    public string From { get; init; } = string.Empty;
}

/// <summary>Per-deck-type override for the words used when writing picture prompts.</summary>
public sealed class SlideAiPromptOverride
{
    public string Opening { get; init; } = string.Empty;

    public string Reflect { get; init; } = string.Empty;

    public string SlideText { get; init; } = string.Empty;

    /// <summary>Extra parts of the picture's closing design rules.</summary>
    public IReadOnlyList<string> Styles { get; init; } = Array.Empty<string>();

    /// <summary>Overrides the slide's default picture size for this layout.</summary>
    public string Aspect { get; init; } = string.Empty;
}

/// <summary>
/// One editor field declared in a .slide file.
/// </summary>
public sealed class SlideField
{
    public string Name { get; init; } = string.Empty;

    /// <summary>The first word after "field:", e.g. "text", "image", "scripture".</summary>
    public string Type { get; init; } = string.Empty;

    /// <summary>Value or value list after "from:", for example "sundays" or "rules.csv".</summary>
    public string Source { get; init; } = string.Empty;

    /// <summary>
    /// Fields are required unless the file says otherwise.
    /// </summary>
    public bool Required { get; init; } = true;

    public string Prompt { get; init; } = string.Empty;

    public string Default { get; init; } = string.Empty;

    public string Format { get; init; } = string.Empty;

    public SlideAnchor Anchor { get; init; } = new();

    /// <summary>
    /// Text is centered unless an alignment is given.
    /// </summary>
    public string Align { get; init; } = "center";

    /// <summary>
    /// Null means the file gave no character limit. It is kept apart from zero so the two cases
    /// stay distinct.
    /// </summary>
    public int? MaxChars { get; init; }

    /// <summary>
    /// Min and Max stay null when not authored, so they are not read as zero.
    /// </summary>
    public int? Min { get; init; }

    public int? Max { get; init; }

    /// <summary>What an image field is of, so the picture connects to it.</summary>
    public string Group { get; init; } = string.Empty;

    /// <summary>The event that moved, for example "the funeral" or "graduation ceremony".</summary>
    public string Event { get; init; } = string.Empty;

    /// <summary>The rule in prose, used to write the image prompt.</summary>
    public string Rule { get; init; } = string.Empty;

    /// <summary>What one row is, for example "a scripture reference" or "a rule".</summary>
    public string Item { get; init; } = string.Empty;

    /// <summary>Named .existing-* row template a scripture or scripture-list field writes its rows through.</summary>
    public string From { get; init; } = string.Empty;

    /// <summary>Which part of a scripture reference this field takes; empty for lists and plain text.</summary>
    public string Part { get; init; } = string.Empty;

    /// <summary>An image field authored inline under its owning text field.</summary>
    public SlideImageSlot? ImageSlot { get; init; }

    /// <summary>1-based line in a block layout; 0 for top-level fields.</summary>
    public int Line { get; init; }
}

/// <summary>
/// A repeated list, for example future birthdays in the current month.
/// </summary>
public sealed class SlideBlock
{
    /// <summary>Lets one block reference another's data by name.</summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Count is kept as the raw text from the file, so it is not assumed to be a number.
    /// </summary>
    public string Count { get; init; } = string.Empty;

    /// <summary>
    /// The block uses the "target" month unless the file names another.
    /// </summary>
    public string Month { get; init; } = "target";

    /// <summary>
    /// This is off unless the file sets it.
    /// </summary>
    public bool RepeatToEnd { get; init; }

    public SlideBlockLayout Layout { get; init; } = new();

    public IReadOnlyList<SlideField> Fields { get; init; } = Array.Empty<SlideField>();
}

/// <summary>How a repeated block's lines are placed on the slide.</summary>
public sealed class SlideBlockLayout
{
    public string Box { get; init; } = string.Empty;

    /// <summary>"down", "up", or "cycle": where the next line appears.</summary>
    public string Direction { get; init; } = "down";

    /// <summary>
    /// The gap defaults to zero, so lines sit directly next to each other unless the file sets a
    /// gap.
    /// </summary>
    public int Gap { get; init; }
}

/// <summary>
/// Behavior that comes from the slide type itself; people never set these.
/// </summary>
public sealed class SlideAttributes
{
    /// <summary>"calendar" slides come and go and may carry a background; otherwise "one-time".</summary>
    public string Kind { get; init; } = "one-time";

    /// <summary>"monthly" or "yearly" for calendar carriers; empty for one-time slides.</summary>
    public string Frequency { get; init; } = string.Empty;

    /// <summary>Stock Photos search word for calendar carriers.</summary>
    public string BackgroundTag { get; init; } = string.Empty;

    /// <summary>Fixed background picture for calendar carriers, resolved when the descriptor is read.</summary>
    public string BackgroundFile { get; init; } = string.Empty;

    /// <summary>Month number text "01".."12" to background file paths, when the months differ.</summary>
    public IReadOnlyDictionary<string, string> MonthImages { get; init; } = new Dictionary<string, string>();

    /// <summary>Generator hint for where boxes go: "auto", "center", "left", "right", "bottom", "top", "lower-third", "upper-third", "none".</summary>
    public string Position { get; init; } = "auto";
}

/// <summary>
/// How the slide plays on screen, declared in its .slide file as an "animation:"
/// block (format 2.2+). Everything is optional: a file without one plays as it
/// always has.
/// </summary>
public sealed class SlideAnimation
{
    /// <summary>fade, push, wipe, dissolve, or none.</summary>
    public string Type { get; init; } = "none";

    /// <summary>slow, medium, or fast.</summary>
    public string Speed { get; init; } = "medium";

    /// <summary>next or previous: which direction the slide comes on stage from.</summary>
    public IReadOnlyList<string> AppliesTo { get; init; } = Array.Empty<string>();
}

/// <summary>
/// A full-slide video, declared in its .slide file as a "video:" block
/// (format 2.3+). Rock 18.9 plays it as the slide's background.
/// </summary>
public sealed class SlideVideo
{
    /// <summary>File name of the video inside the church's slide background videos folder.</summary>
    public string File { get; init; } = string.Empty;

    /// <summary>
    /// The video loops unless the block turns looping off.
    /// </summary>
    public bool Loop { get; init; } = true;

    /// <summary>
    /// The video plays without sound unless the block turns muting off.
    /// </summary>
    public bool Muted { get; init; } = true;

    /// <summary>
    /// This is the line in the file where the video block appeared, kept for diagnostics.
    /// </summary>
    public int Line { get; init; }
}

/// <summary>
/// What the reader knows about the descriptor being read and its surroundings.
/// </summary>
public sealed class SlideReadContext
{
    public string BaseName { get; init; } = string.Empty;

    public string Purpose { get; init; } = string.Empty;

    public bool IsStarter { get; init; }

    /// <summary>
    /// Starter descriptors are clean-slate defaults; Add must not look for a matching .slide XML file.
    /// </summary>
    public bool RequireSlideFile { get; init; }

    /// <summary>
    /// This is read together with RequireSlideFile. It only matters when a matching slide file is
    /// required.
    /// </summary>
    public bool SlideFileExists { get; init; }

    /// <summary>
    /// Null means no shape list was supplied, which is different from an empty list of shapes.
    /// </summary>
    public IReadOnlyCollection<string>? ShapeNames { get; init; }

    /// <summary>
    /// This stays null when the reader has no way to check files.
    /// </summary>
    public Func<string, bool>? FileExists { get; init; }

    /// <summary>Lets virtual rule groups such as new-rules resolve like real .existing sources.</summary>
    public Func<string, bool>? GroupExists { get; init; }

    /// <summary>Lets virtual rule groups suggest the rules their real catalog fallback can later supply.</summary>
    public Func<string, IReadOnlyList<string>>? GroupSuggestions { get; init; }
}
