using System;
using System.Drawing;

namespace PrineZo.UI;

/// <summary>
/// Decides when the on-screen keyboard should open automatically, which fields it
/// may type into, and how a form is scaled or moved so the field stays above it.
/// Kept pure (string / boolean / size in, out) and free of WinForms form
/// construction so it is unit-testable without starting a UI.
/// </summary>
public static class OnScreenKeyboardPolicy
{
    // The values the on-screen keyboard setting may hold. An empty value follows
    // kiosk mode; the explicit overrides are ForceOn and ForceOff.
    public const string FollowKiosk = "";
    public const string ForceOn = "On";
    public const string ForceOff = "Off";

    /// <summary>
    /// Whether the keyboard should auto-show when a text field gains focus. An
    /// explicit user preference wins; otherwise the default follows kiosk mode.
    /// </summary>
    public static bool AutoShow(bool kioskMode, string? saved)
    {
        // Surrounding whitespace and letter case are ignored, so " on " forces the keyboard on;
        // any value other than On or Off, including null, falls back to kiosk mode.
        if (string.Equals(saved?.Trim(), ForceOn, StringComparison.OrdinalIgnoreCase)) return true;
        if (string.Equals(saved?.Trim(), ForceOff, StringComparison.OrdinalIgnoreCase)) return false;
        return kioskMode;
    }

    /// <summary>
    /// Whether a control kind can take typed text from the on-screen keyboard:
    /// plain and rich text, masked and numeric text boxes, and a combo only when
    /// its text part is editable. Disabled, hidden or read-only controls never do.
    /// </summary>
    public static bool AcceptsTyping(string? kind, bool editableList, bool readOnly, bool enabled, bool visible)
    {
        // Disabled or hidden wins over kind, so even an editable combo is refused when it cannot
        // take focus.
        if (!enabled || !visible) return false;
        if (readOnly) return false;
        // A null kind becomes empty and so falls to the default branch, as does any name not
        // listed.
        switch ((kind ?? string.Empty).Trim().ToLowerInvariant())
        {
            case "text":
            case "rich":
            case "masked":
            case "numeric":
                return true;
            case "combo":
                return editableList;
            default:
                return false;
        }
    }

    /// <summary>
    /// Whether a field names an e-mail address, going by its name, tag and
    /// accessible name.
    /// </summary>
    public static bool IsEmailField(string? name, string? tag, string? accessibleName)
    {
        // The three parts are joined with spaces so a match must lie within one of them and cannot
        // be made from the end of one and the start of the next.
        var haystack = ((name ?? string.Empty) + " " + (tag ?? string.Empty) + " "
            + (accessibleName ?? string.Empty)).ToLowerInvariant();
        return haystack.Contains("email", StringComparison.Ordinal)
            || haystack.Contains("e-mail", StringComparison.Ordinal);
    }

    /// <summary>
    /// Whether a field masks its input: either its password flags are set, or its
    /// name or tag mentions a password.
    /// </summary>
    public static bool IsPasswordField(string? name, string? tag, bool useSystemPasswordChar, char passwordChar)
    {
        // Either password flag counts before any name is looked at, so a field named "emailBox"
        // with a mask character set is treated as a password field.
        if (useSystemPasswordChar || passwordChar != '\0') return true;
        var haystack = ((name ?? string.Empty) + " " + (tag ?? string.Empty)).ToLowerInvariant();
        return haystack.Contains("password", StringComparison.Ordinal);
    }

    /// <summary>
    /// Whether typed characters show in the preview - a password field's do not.
    /// </summary>
    public static bool EchoesInPreview(bool passwordField) => !passwordField;

    /// <summary>
    /// The scale to use for a design of the given size on the given screen, no
    /// larger than the saved value. The form is fitted to the screen width and to
    /// the part of the screen height left above the keyboard.
    /// </summary>
    public static float FitScale(int designWidth, int designHeight,
        int screenWidth, int screenHeight, float savedScale)
    {
        // A zero or negative saved scale is read as 1, so the fit is then capped at full size.
        var saved = savedScale <= 0f ? 1f : savedScale;
        if (designWidth <= 0 || designHeight <= 0 || screenWidth <= 0 || screenHeight <= 0) return saved;

        var byWidth = (float)screenWidth / designWidth;
        // Only 42% of the screen height is taken to lie above the keyboard, but never under 280
        // pixels; on a 1080-pixel screen that is 454, so a 900-pixel-high design gives about 0.50.
        var usable = Math.Max(280, (int)Math.Round(screenHeight * 0.42));
        var byHeight = (float)usable / designHeight;
        var fit = Math.Min(saved, Math.Min(byWidth, byHeight));
        // Never go below 0.45 unless the saved scale is smaller still.
        if (fit < 0.45f) fit = Math.Min(saved, 0.45f);
        return fit;
    }

    /// <summary>
    /// The pixels the form should move up by so the field is not behind the
    /// keyboard, limited to the room between the form's top and the top of the
    /// working area. Zero when no shift is needed or possible.
    /// </summary>
    public static int FormShiftUp(Rectangle working, Rectangle form, Rectangle field, int keyboardTop, int gap)
    {
        // A negative gap counts as zero, so the gap can only add room and never lets the field sit
        // under the keyboard's top edge.
        var wanted = field.Bottom + Math.Max(0, gap) - keyboardTop;
        if (wanted <= 0) return 0;
        // The shift is capped so the form's top never rises past the working area's top; a form
        // already at or above it is not moved.
        var available = form.Top - working.Top;
        if (available <= 0) return 0;
        return Math.Min(wanted, available);
    }

    /// <summary>
    /// The pixels a scrolling parent should move the form up by so the field being
    /// edited is not behind the keyboard. Zero when it is already clear of it.
    /// </summary>
    public static int ScrollDelta(int fieldBottom, int keyboardTop, int gap)
    {
        var delta = fieldBottom + Math.Max(0, gap) - keyboardTop;
        return delta > 0 ? delta : 0;
    }
}
