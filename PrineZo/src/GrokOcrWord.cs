/*
 * Pairs a text string with its integer bounding rectangle, immutably.
 */
namespace PrineZo;

public readonly struct GrokOcrWord
{
    public GrokOcrWord(string text, System.Drawing.Rectangle bounds)
    {
        // Null text becomes empty.
        Text = text ?? string.Empty;
        Bounds = bounds;
    }

    public string Text { get; }
    public System.Drawing.Rectangle Bounds { get; }
}
