namespace PrineZo;

/// <summary>Pixel size of wrapped text, after the font's own line growth.</summary>
public readonly record struct MeasuredText(float Width, float Height);
