/*
 * Immutable value holding six rectangles: four band areas and two text areas.
 */
namespace PrineZo
{
    public readonly record struct StageBandBoxes(
        Rectangle Top,
        Rectangle Current,
        Rectangle Next,
        Rectangle Bottom,
        Rectangle CurrentText,
        Rectangle NextText);
}
