namespace PrineZo.People;

/// <summary>
/// Kiosk edits that may need approval before family or church records change.
/// </summary>
public static class KioskEditPolicy
{
    public const string Email = "Email";
    public const string Phone = "Phone";
    public const string Address = "Address";

    /// <summary>
    /// Only Email, Phone and Address wait for approval, matched ignoring case; any other field, or
    /// any field when approval is off, applies at once.
    /// </summary>
    public static bool ApplyNow(bool needsApproval, string field)
    {
        if (!needsApproval)
        {
            return true;
        }

        return !string.Equals(field, Email, StringComparison.OrdinalIgnoreCase)
            && !string.Equals(field, Phone, StringComparison.OrdinalIgnoreCase)
            && !string.Equals(field, Address, StringComparison.OrdinalIgnoreCase);
    }
}
