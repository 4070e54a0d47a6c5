/*
 * Carries one pedal press: its direction and the virtual key code.
 */
namespace PrineZo;

public readonly record struct StagePedalPress(bool Forward, int VirtualKey);
