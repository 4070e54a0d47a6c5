namespace PrineZo.Security;

/// <summary>
/// Which key presses a locked kiosk or display PC swallows, so that nobody can
/// switch away from or close the app from the keyboard.
/// </summary>
public static class KioskKeyLock
{
    public const int VkTab = 0x09;
    public const int VkEscape = 0x1B;
    public const int VkSpace = 0x20;
    public const int VkF4 = 0x73;
    public const int VkLWin = 0x5B;
    public const int VkRWin = 0x5C;

    /// <summary>
    /// Should this press be swallowed? Nothing here is a letter or a figure.
    /// </summary>
    public static bool Blocks(bool alt, bool control, bool shift, bool windows, int virtualKey)
    {
        // The Windows key is blocked on its own and with any other key, so the Start menu and
        // Windows shortcuts cannot open.
        if (windows || virtualKey == VkLWin || virtualKey == VkRWin) return true;
        // Alt with Tab, F4, Escape or Space switches windows, closes the app or opens the window
        // menu.
        if (alt && virtualKey == VkTab) return true;
        if (alt && virtualKey == VkF4) return true;
        if (alt && virtualKey == VkEscape) return true;
        if (alt && virtualKey == VkSpace) return true;
        // Control with Escape opens the Start menu.
        if (control && virtualKey == VkEscape) return true;
        return false;
    }
}
