/*
 * Holds an immutable scan result: a readiness flag, an error message, optional JPEG images and
 * clockwise rotation angles.
 */
namespace PrineZo;

/// <summary>Turned previews for an offering scan.</summary>
public sealed class OrientedOfferingScan
{
    public bool Ready { get; init; }
    /// <summary>
    /// Defaults to empty rather than null, so it can be read unchecked when not set.
    /// </summary>
    public string Error { get; init; } = string.Empty;
    public byte[]? PreviewJpeg { get; init; }
    public byte[]? CheckJpeg { get; init; }
    public byte[]? EnvelopeJpeg { get; init; }
    public double CheckClockwiseDegrees { get; init; }
    public double EnvelopeClockwiseDegrees { get; init; }
    public bool CheckUsedGrok { get; init; }
    public bool EnvelopeUsedGrok { get; init; }
}
