/*
 * Describes one previewable item: its title, its kind, the title of the following item, and arrays
 * of slide texts, section names and chord charts. In the samples these arrays line up by index, so
 * section i, slide i and chord chart i belong together. Samples builds three such items, each time
 * as a new list.
 */
using System.Collections.Generic;

namespace PrineZo;

/// <summary>
/// Preview model for stage layouts: one item with its slide sections and
/// chord chart, plus sample data to preview against.
/// </summary>
internal sealed class StagePreviewSong
{
    /// <summary>
    /// Every property defaults to an empty value, so properties left unset in an initializer are
    /// not null.
    /// </summary>
    public string Title { get; init; } = string.Empty;
    /// <summary>
    /// Only the scripture sample overrides this default.
    /// </summary>
    public string Kind { get; init; } = "song";
    /// <summary>Title of the item that follows.</summary>
    public string LaterSong { get; init; } = string.Empty;
    /// <summary>
    /// Each entry can hold several lines separated by newlines.
    /// </summary>
    public string[] Slides { get; init; } = System.Array.Empty<string>();
    public string[] Sections { get; init; } = System.Array.Empty<string>();
    /// <summary>
    /// Each chart has as many newline-separated lines as its slide, with spaces placing chord names
    /// over the words. Items without chords, such as the scripture sample, keep an empty array.
    /// </summary>
    public string[] Chords { get; init; } = System.Array.Empty<string>();

    /// <summary>
    /// Each call returns a fresh list, so a caller may change it without affecting later calls.
    /// </summary>
    public static List<StagePreviewSong> Samples()
    {
        return new List<StagePreviewSong>
        {
            new()
            {
                // This first sample has three sections, three slides and three chord charts that
                // match by position.
                Title = "Amazing Grace",
                LaterSong = "How Great Thou Art",
                Sections = new[] { "Verse 1", "Verse 2", "Chorus" },
                Slides = new[]
                {
                    "Amazing grace, how sweet the sound\nThat saved a wretch like me.",
                    "I once was lost, but now am found,\nWas blind, but now I see.",
                    "Praise God, praise God."
                },
                Chords = new[]
                {
                    "G                  D\nG            C",
                    "D          G\nA",
                    "G           D"
                }
            },
            new()
            {
                Title = "John 3:16",
                Kind = "scripture",
                LaterSong = "Amazing Grace",
                Sections = new[] { "John 3:16" },
                Slides = new[]
                {
                    "For God so loved the world, that he gave his only begotten Son, that whosoever believeth in him should not perish, but have everlasting life."
                }
            },
            new()
            {
                Title = "Hymnal 248",
                LaterSong = "How Great Thou Art",
                Sections = new[] { "Hymnal" },
                Slides = new[] { "248\nNothing But the Blood" }
            }
        };
    }
}
