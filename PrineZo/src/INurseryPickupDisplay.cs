/*
 * Shows a child's first name with their pickup code.
 */
namespace PrineZo;

public interface INurseryPickupDisplay
{
    void ShowPickupCode(string childFirstName, string pickupCode);
}
