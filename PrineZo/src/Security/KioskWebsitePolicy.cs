namespace PrineZo.Security;

/// <summary>
/// Rules for showing a church's own web page on a check-in or display PC.
/// </summary>
public static class KioskWebsitePolicy
{
    /// <summary>
    /// The page is shown inside the app whenever the kiosk lock is on.
    /// </summary>
    public static bool UseContainedView(bool kioskLock)
    {
        return kioskLock;
    }

    /// <summary>
    /// Only http and https addresses, and about:blank, may be opened.
    /// </summary>
    public static bool AllowsAddress(string? address)
    {
        // Blank addresses are refused.
        if (string.IsNullOrWhiteSpace(address)) return false;
        string trimmed = address.Trim();
        // about:blank is allowed by name because Uri would give it the scheme about, which the
        // test below refuses.
        if (trimmed.Equals("about:blank", StringComparison.OrdinalIgnoreCase)) return true;

        // Only absolute addresses pass, so a relative path or a bare host name is refused.
        if (!Uri.TryCreate(trimmed, UriKind.Absolute, out Uri? uri)) return false;
        return uri.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
            || uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
    }
}
