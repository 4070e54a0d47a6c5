/*
 * Result of sizing a canvass area: empty, too small, too large, or ok.
 */
namespace PrineZo;

public enum CanvassAreaSize
{
    Empty,
    TooSmall,
    TooLarge,
    Ok
}
