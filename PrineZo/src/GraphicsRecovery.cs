namespace PrineZo;

/// <summary>
/// The outcome of recovering from a graphics failure: whether it was handled, whether
/// rendering switched to software, whether the surface should be recreated and whether
/// the operator should be told.
/// </summary>
public readonly struct GraphicsRecovery
{
    /// <summary>
    /// Handled is false by default, so an unset result means no recovery took place.
    /// </summary>
    public bool Handled { get; init; }
    public bool SwitchedToSoftware { get; init; }
    public bool Recreate { get; init; }
    public bool TellOperator { get; init; }
}
