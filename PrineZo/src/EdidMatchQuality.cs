/*
 * How well a display was matched by EDID, from None through Ambiguous to Exact.
 */
namespace PrineZo;

public enum EdidMatchQuality
{
    None,
    Ambiguous,
    ByConnector,
    Exact
}
