using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>
/// One slide inside a <see cref="OneOffDeck"/>. Ids are unique only within
/// the owning deck.
/// </summary>
public sealed class OneOffSlide
{
    public string Id { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string ImageSource { get; set; } = string.Empty;
    public int? MediaId { get; set; }
    /// <summary>Picture bytes of the slide. Never serialized.</summary>
    [JsonIgnore]
    public byte[] PictureBytes { get; set; }
    public string ImageLocation { get; set; } = string.Empty;
    public string Placement { get; set; } = "background";
    public string MediaKind { get; set; } = string.Empty;
    /// <summary>Seconds this slide holds in the deck. Zero means use the
    /// deck default.</summary>
    public int Seconds { get; set; }
    /// <summary>Left out of the saved payload while false.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool BackgroundOnly { get; set; }
}

/// <summary>
/// A one-off deck: its slides, their default timing and its background
/// music settings.
/// </summary>
public sealed class OneOffDeck
{
    public string Name { get; set; } = string.Empty;
    public string Slug { get; set; } = string.Empty;
    public List<OneOffSlide> Slides { get; set; } = new();
    public string Kind { get; set; } = string.Empty;
    public string DeckType { get; set; } = string.Empty;
    public string Folder { get; set; } = string.Empty;
    /// <summary>
    /// Same 5-second value as the fallback in SlideMontageAudio.DeckSeconds.
    /// </summary>
    public int DefaultSeconds { get; set; } = 5;
    public string Sort { get; set; } = "name";
    public string AudioPath { get; set; } = string.Empty;
    public List<string> AudioSources { get; set; } = new();
    /// <summary>
    /// Matches SlideMontageAudio.ModeLoop; only "sequence" changes the mode.
    /// </summary>
    public string MusicMode { get; set; } = "loop";
    public int FadeSeconds { get; set; } = SlideMontageAudio.DefaultFadeSeconds;
}

/// <summary>In-memory surgery on a one-off deck's slide list: reorder, edit
/// text, swap the image, add, delete. Kept free of I/O.</summary>
public static class OneOffDeckEdits
{
    /// <summary>Move the slide at <paramref name="index"/> one step.
    /// Returns false when that would move it past either end.</summary>
    /// <param name="direction">-1 (up) or 1 (down).</param>
    public static bool Move(IList<OneOffSlide> slides, int index, int direction)
    {
        if (slides == null) return false;
        var target = index + direction;
        // Both the source and the target index must lie inside the list.
        if (index < 0 || target < 0 || index >= slides.Count || target >= slides.Count) return false;
        (slides[index], slides[target]) = (slides[target], slides[index]);
        return true;
    }

    public static void SetText(OneOffSlide slide, string title, string body)
    {
        if (slide == null) return;
        slide.Title = title ?? string.Empty;
        slide.Body = body ?? string.Empty;
    }

    public static void SetImage(OneOffSlide slide, string source, int? mediaId, string location)
    {
        if (slide == null) return;
        slide.ImageSource = source ?? string.Empty;
        slide.MediaId = mediaId;
        slide.ImageLocation = location ?? string.Empty;
    }

    public static OneOffSlide Add(IList<OneOffSlide> slides)
    {
        // The new slide gets the smallest free "slide-N" id and is appended at the end.
        var slide = new OneOffSlide { Id = NextId(slides) };
        slides.Add(slide);
        return slide;
    }

    public static bool Remove(IList<OneOffSlide> slides, int index)
    {
        if (slides == null || index < 0 || index >= slides.Count) return false;
        slides.RemoveAt(index);
        return true;
    }

    public static string NextId(IEnumerable<OneOffSlide> slides)
    {
        var used = new HashSet<string>(StringComparer.Ordinal);
        if (slides != null)
        {
            foreach (var slide in slides)
            {
                // Empty ids are ignored and never block a number.
                if (!string.IsNullOrEmpty(slide.Id)) used.Add(slide.Id);
            }
        }

        var counter = 1;
        while (used.Contains("slide-" + counter.ToString(CultureInfo.InvariantCulture))) counter++;
        return "slide-" + counter.ToString(CultureInfo.InvariantCulture);
    }
}
