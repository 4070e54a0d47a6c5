using System;
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// The known slide deck types and the folder, prompt and style helpers that go with them.
/// </summary>
public static class SlideDeckTypes
{
    public const string Announcements = "announcements";
    public const string Sermon = "sermon";
    public const string Montage = "montage";
    public const string Birthday = "birthday";
    public const string Memorial = "memorial";
    public const string Welcome = "welcome";
    public const string Graduation = "graduation";

    /// <summary>
    /// The order here is the scan order for IsKnown; add any new deck type here, or IsKnown,
    /// Normalize and DefaultStyles will treat it as unknown.
    /// </summary>
    public static readonly string[] All =
    {
        Announcements, Sermon, Montage, Birthday, Memorial, Welcome, Graduation,
    };

    /// <summary>True when the deck type is one of <see cref="All"/>.</summary>
    public static bool IsKnown(string deckType)
    {
        foreach (string known in All)
        {
            // The comparison is ordinal and case-sensitive, so "Sermon" or " sermon" is unknown. A
            // null deck type never matches, so Normalize(null) gives announcements.
            if (string.Equals(known, deckType, StringComparison.Ordinal))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Unknown or blank deck types fall back to announcements.</summary>
    public static string Normalize(string deckType)
        => IsKnown(deckType) ? deckType : Announcements;

    /// <summary>Resource key of the prompt asking for the folder name.</summary>
    public static string FolderNamePromptKey(string deckType)
    {
        // These checks use the raw deck type, not Normalize, so an unknown or miscased type falls
        // through to the generic key rather than the announcements key.
        if (string.Equals(deckType, Sermon, StringComparison.Ordinal))
        {
            return "SlideDeckBuilder_AskFolderLabel_Sermon";
        }
        if (string.Equals(deckType, Announcements, StringComparison.Ordinal))
        {
            return "SlideDeckBuilder_AskFolderLabel_Announcements";
        }
        if (string.Equals(deckType, Birthday, StringComparison.Ordinal))
        {
            return "SlideDeckBuilder_AskFolderLabel_Birthday";
        }
        if (string.Equals(deckType, Memorial, StringComparison.Ordinal))
        {
            return "SlideDeckBuilder_AskFolderLabel_Memorial";
        }
        if (string.Equals(deckType, Welcome, StringComparison.Ordinal))
        {
            return "SlideDeckBuilder_AskFolderLabel_Welcome";
        }
        // Montage, graduation and any unknown type share this generic prompt key.
        return "SlideDeckBuilder_AskFolderLabel";
    }

    /// <summary>
    /// Sermon is the only type whose folder differs from its name, being "sermons". Every other
    /// known type uses its own name, and an unknown type lands in "announcements".
    /// </summary>
    public static string DefaultFolder(string deckType)
        => string.Equals(Normalize(deckType), Sermon, StringComparison.Ordinal) ? "sermons" : Normalize(deckType);

    /// <summary>
    /// This gives the same mapping as DefaultFolder. A starter's purpose matches the folder it is
    /// read from, so change both together.
    /// </summary>
    public static string StarterPurpose(string deckType)
        => string.Equals(Normalize(deckType), Sermon, StringComparison.Ordinal) ? "sermons" : Normalize(deckType);

    /// <summary>
    /// Style words added to generated picture prompts for the deck type; empty for unknown types.
    /// </summary>
    public static IReadOnlyList<string> DefaultStyles(string deckType)
    {
        // This guard runs before the switch, so an unknown type gets an empty list and never
        // reaches the fallback arm. Of the known types, only announcements reaches that arm.
        if (!IsKnown(deckType))
        {
            return Array.Empty<string>();
        }
        // Every arm includes "no words in the picture", so any new arm should keep it.
        return deckType switch
        {
            Sermon => new[] { "reverent", "soft light", "no words in the picture" },
            Montage => new[] { "natural color", "no words in the picture" },
            Birthday => new[] { "warm light", "celebration", "no words in the picture" },
            Memorial => new[] { "quiet", "soft shadow", "muted colors", "no words in the picture" },
            Welcome => new[] { "open light", "a doorway", "no words in the picture" },
            Graduation => new[] { "warm light", "a cap and gown", "no words in the picture" },
            _ => new[] { "soft light", "no words in the picture", "calm colors" },
        };
    }
}

/// <summary>
/// One slide layout type, read from the .slide subset of YAML.
/// </summary>
public sealed class SlideDescriptor
{
    public string Format { get; init; } = string.Empty;

    public string Name { get; init; } = string.Empty;

    public IReadOnlyList<string> Aliases { get; init; } = Array.Empty<string>();

    public IReadOnlyList<string> Tags { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Sorting is on unless the file turns it off.
    /// </summary>
    public bool Sort { get; init; } = true;

    public string Expires { get; init; } = "never";

    public SlideAttributes Attributes { get; init; } = new();

    public IReadOnlyList<SlideField> Fields { get; init; } = Array.Empty<SlideField>();

    public IReadOnlyList<SlideBlock> Blocks { get; init; } = Array.Empty<SlideBlock>();

    public SlideAnimation Animation { get; init; } = new();

    /// <summary>Generated-picture slots authored in the .slide file.</summary>
    public IReadOnlyList<SlideImageSlot> ImageSlots { get; init; } = Array.Empty<SlideImageSlot>();

    /// <summary>Set by a "video" block: plays behind everything as a Rock 18.9 video slide.</summary>
    public SlideVideo? Video { get; init; }

    /// <summary>Optional "ai_prompt" block overriding the built-in wording per deck type.</summary>
    public SlideAiPromptOverride? AiPrompt { get; init; }

    /// <summary>The deck's file name minus its extension, e.g. "sermon".</summary>
    public string BaseName { get; init; } = string.Empty;

    /// <summary>The folder that scopes this descriptor: "sermons", "announcements", "shared".</summary>
    public string Purpose { get; init; } = string.Empty;

    /// <summary>Where the file sits, for diagnostics.</summary>
    public string Path { get; init; } = string.Empty;

    public bool IsStarter { get; init; }

    /// <summary>Top-level fields and the fields of every repeated block, top-level first.</summary>
    public IEnumerable<SlideField> AllFields()
    {
        // Top-level fields come first and then each block's fields in block order. Names are not
        // de-duplicated, so a name used in two places is yielded twice.
        foreach (SlideField field in Fields)
        {
            yield return field;
        }
        foreach (SlideBlock block in Blocks)
        {
            foreach (SlideField field in block.Fields)
            {
                yield return field;
            }
        }
    }
}
