/*
 * Holds an immutable rectangular region as four fractional coordinates, plus a flag saying whether
 * the region is actually known.
 */
namespace PrineZo;

public readonly struct GrokCheckSpan
{
    public GrokCheckSpan(double leftFraction, double topFraction, double widthFraction, double heightFraction, bool known)
    {
        LeftFraction = leftFraction;
        TopFraction = topFraction;
        WidthFraction = widthFraction;
        HeightFraction = heightFraction;
        Known = known;
    }

    public double LeftFraction { get; }
    public double TopFraction { get; }
    public double WidthFraction { get; }
    public double HeightFraction { get; }
    public bool Known { get; }

    /// <summary>
    /// Unknown and FullImage cover the same whole area from 0,0 with size 1,1; only Known tells
    /// them apart.
    /// </summary>
    public static GrokCheckSpan Unknown { get; } = new GrokCheckSpan(0.0, 0.0, 1.0, 1.0, false);
    public static GrokCheckSpan FullImage { get; } = new GrokCheckSpan(0.0, 0.0, 1.0, 1.0, true);
}
