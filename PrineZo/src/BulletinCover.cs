/*
 * Builds an image request for a bulletin cover from a size name and a quality name. The size
 * becomes an aspect ratio, the quality is narrowed to one of three names, and BulletinImageDpi
 * works out pixel dimensions for the paper, format, aspect and dpi. All three values go into the
 * prompt text and the aspect override.
 */
using System;
using System.Globalization;

namespace PrineZo;

public static class BulletinCover
{
    public const string Small = "small";
    public const string Medium = "medium";
    public const string Large = "large";
    public const string Draft = "draft";
    public const string Standard = "standard";
    public const string Fine = "fine";

    public static string Aspect(string size)
    {
        // Comparison is ordinal and case-sensitive, so "Small", null or any unknown name falls
        // through to 16:9.
        if (string.Equals(size, Small, StringComparison.Ordinal)) return "1:1";
        if (string.Equals(size, Medium, StringComparison.Ordinal)) return "4:3";
        return "16:9";
    }

    public static SlideImageRequest Request(
        string topic, string size, string quality,
        int imageDpi = 300, string paper = null, string format = null)
    {
        var aspect = Aspect(size);
        // Anything other than exactly "draft" or "fine", null included, becomes "standard".
        var cleanQuality = string.Equals(quality, Draft, StringComparison.Ordinal) || string.Equals(quality, Fine, StringComparison.Ordinal) ? quality : Standard;
        var (width, height) = BulletinImageDpi.Pixels(paper, format, aspect, imageDpi);
        // Invariant culture keeps the pixel numbers in the prompt independent of the current
        // locale.
        string Pixels(int pixels) => pixels.ToString(CultureInfo.InvariantCulture);
        return new SlideImageRequest
        {
            Source = "ai", DeckType = "announcements", Placement = "standalone",
            Topic = topic ?? string.Empty,
            Points = "Cover size " + aspect + ". Cover quality " + cleanQuality + ". Picture size " + Pixels(width) + " by " + Pixels(height) + " pixels.",
            Aspect = aspect,
            SlideOverride = new SlideAiPromptOverride { Aspect = aspect, Styles = new[] { cleanQuality, "no words in the picture" } },
        };
    }
}
