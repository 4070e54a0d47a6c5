
namespace PrineZo;

/// <summary>Fade lengths and the veil strength along a fade.</summary>
public static class PresenterFade
{
    public const int MinMilliseconds = 100;
    public const int MaxMilliseconds = 5000;
    public const int DefaultMilliseconds = 800;

    /// <summary>A fade length kept within 0.1 to 5 seconds.</summary>
    public static int Clamp(int milliseconds) => Math.Clamp(milliseconds, MinMilliseconds, MaxMilliseconds);

    /// <summary>Veil strength 0..255 after <paramref name="elapsed"/> ms of a <paramref name="duration"/> ms fade.</summary>
    public static int Alpha(long elapsed, int duration)
    {
        if (duration <= 0 || elapsed >= duration) return 255;
        if (elapsed <= 0) return 0;
        return (int)Math.Round(255d * elapsed / duration, MidpointRounding.AwayFromZero);
    }
}

/// <summary>The slide the presenter falls back to: words, a picture or video, the fade length and the text style.</summary>
public sealed class PresenterFallbackSlide
{
    public string Text { get; set; } = string.Empty;
    public string ImagePath { get; set; } = string.Empty;
    /// <summary>The Media Library row the picture came from; 0 when typed or browsed.</summary>
    public int MediaId { get; set; }
    public int FadeMilliseconds { get; set; } = PresenterFade.DefaultMilliseconds;
    /// <summary>Null when the slide has no style of its own.</summary>
    public PresenterFallbackText? TextStyle { get; set; }

    /// <summary>The look the fallback shows with: its own style over the church's song look, its picture or video as background.</summary>
    public WorshipSlideLook DisplayLook()
    {
        WorshipSlideLook everywhere = WorshipSlideDefaults.Load(null).Item1;
        WorshipSlideLook look = WorshipSlideLook.Resolve((TextStyle ?? PresenterFallbackText.HighContrast()).ToLook(), everywhere, false, false);
        string path = OnlineBackgroundFiles.PreferLocal((ImagePath ?? string.Empty).Trim());
        if (path.Length == 0) return look;
        return look.WithBackground(WorshipVideoRules.IsVideoFile(path) ? "video" : "picture", path);
    }
}

/// <summary>The fallback slide's text style; unset values (blank, 0, -1) take the church look.</summary>
public sealed class PresenterFallbackText
{
    public string FontFamily { get; set; } = string.Empty;
    public double FontPoints { get; set; }
    public string FontColor { get; set; } = string.Empty;
    public int Bold { get; set; } = -1;
    public int Outline { get; set; } = -1;
    public int Shadow { get; set; } = -1;
    public string OutlineColor { get; set; } = string.Empty;
    public double OutlineWidth { get; set; }
    public double LineSpacing { get; set; }
    public string Align { get; set; } = "center";

    /// <summary>White bold words with a black outline and shadow, centred: readable over anything.</summary>
    public static PresenterFallbackText HighContrast() => new PresenterFallbackText
    {
        FontColor = "#FFFFFF",
        Bold = 1,
        Outline = 1,
        Shadow = 1,
        OutlineColor = "#000000",
        Align = "center",
    };

    /// <summary>A tidied copy: trimmed names, #RRGGBB colours, flags of -1/0/1, no negative sizes, a known alignment.</summary>
    public PresenterFallbackText Normalized()
    {
        string align = (Align ?? string.Empty).Trim().ToLowerInvariant();
        if (align == "centre") align = "center";
        if (align != "left" && align != "right" && align != "center") align = "center";
        return new PresenterFallbackText
        {
            FontFamily = (FontFamily ?? string.Empty).Trim(),
            FontPoints = Positive(FontPoints),
            FontColor = Color(FontColor),
            Bold = Flag(Bold),
            Outline = Flag(Outline),
            Shadow = Flag(Shadow),
            OutlineColor = Color(OutlineColor),
            OutlineWidth = Positive(OutlineWidth),
            LineSpacing = Positive(LineSpacing),
            Align = align,
        };
    }

    /// <summary>The style as a slide look, for WorshipSlideLook.Resolve.</summary>
    public WorshipSlideLook ToLook()
    {
        PresenterFallbackText text = Normalized();
        return new WorshipSlideLook
        {
            FontFamily = text.FontFamily,
            FontPoints = text.FontPoints,
            FontColor = text.FontColor,
            Bold = text.Bold,
            Outline = text.Outline,
            Shadow = text.Shadow,
            OutlineColor = text.OutlineColor,
            OutlineWidth = text.OutlineWidth,
            LineSpacing = text.LineSpacing,
            Align = text.Align,
        };
    }

    static int Flag(int value) => value == 0 || value == 1 ? value : -1;

    static double Positive(double value) => double.IsNaN(value) || value < 0 ? 0 : value;

    static string Color(string value)
    {
        string raw = (value ?? string.Empty).Trim();
        return raw.Length == 0 ? string.Empty : WorshipSlideLook.NormalizeColor(raw);
    }
}
