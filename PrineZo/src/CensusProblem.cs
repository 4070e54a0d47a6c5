/*
 * Reasons a census step can stop, with None as the zero value.
 */
namespace PrineZo;

public enum CensusProblem
{
    None,
    NoChurchPlace,
    Offline,
    NeedKey,
    NumbersFailed,
    KeyNotActive
}
