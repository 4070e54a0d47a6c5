/*
 * Internal result of a church probe: reached, down, or some other outcome.
 */
namespace PrineZo;

internal enum ChurchProbeResult
{
    Reached,
    Down,
    Other
}
