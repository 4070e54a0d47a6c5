/*
 * Turns the password, confirm and remove inputs of a form into one of three outcomes: leave the
 * password as it is (true with nothing set), clear it (true with clear set), or set newPassword.
 * Any failure returns false with a message in error. Length checks go through
 * SignInSecuritySettings.ClampPasswordLength, and hashing and checking are passed to SharedSignIn.
 */
using System;
using System.Globalization;

namespace PrineZo.Security;

/// <summary>Rules for the optional Member website password.</summary>
public static class MemberWebsitePassword
{
    public const int MinimumLength = 8;

    public static bool TryReadChange(
        string? password,
        string? confirm,
        bool remove,
        out string? newPassword,
        out bool clear,
        out string? error,
        int minimumLength = 0)
    {
        // Outputs are reset first so every return path, including the error paths, leaves them
        // defined.
        newPassword = null;
        clear = false;
        error = null;

        password ??= string.Empty;
        confirm ??= string.Empty;
        var typed = password.Length > 0 || confirm.Length > 0;

        if (remove)
        {
            // Remove is honoured only when both boxes are empty; typing in either box while Remove
            // is checked is an error rather than a silent choice between the two.
            if (typed)
            {
                error = "Clear the website password boxes, or leave Remove website password unchecked.";
                return false;
            }
            clear = true;
            return true;
        }

        if (!typed)
        {
            return true;
        }

        if (password.Length == 0 || confirm.Length == 0)
        {
            error = "Enter the website password in both boxes.";
            return false;
        }
        if (!string.Equals(password, confirm, StringComparison.Ordinal))
        {
            error = "Website password and confirm password do not match.";
            return false;
        }
        var minimum = SignInSecuritySettings.ClampPasswordLength(minimumLength);
        if (!IsAcceptable(password, minimum))
        {
            // The fixed wording is used only when the clamped minimum equals MinimumLength; any
            // other minimum is printed with invariant-culture digits.
            error = minimum == MinimumLength
                ? "Use at least 8 characters for the website password."
                : $"Use at least {minimum.ToString(CultureInfo.InvariantCulture)} characters for the website password.";
            return false;
        }

        newPassword = password;
        return true;
    }

    public static bool IsAcceptable(string? password, int minimumLength = 0)
    {
        var minimum = SignInSecuritySettings.ClampPasswordLength(minimumLength);
        return !string.IsNullOrEmpty(password) && password.Length >= minimum;
    }

    public static string Hash(string password) => SharedSignIn.Hash(password);

    public static bool Verify(string? password, string? hash) => SharedSignIn.Verify(password, hash);
}
