using System;
using System.Collections.Generic;

namespace PrineZo;

// A walk through the main LorleVel screens against the sample database
// lorlevel_test_run. Every screen opens in turn, its fields are filled with
// sample text, and safe buttons are clicked.
public static class TestWalk
{
    /// <summary>
    /// Matched without regard to case, as with TestRun.Switch.
    /// </summary>
    public const string Switch = "--test-walk";
    public const string SkipScreenshotsSwitch = "--skip-screenshots";

    // The password every sample account gets.
    public const string SamplePassword = "Sample-Run-1842";

    public static bool HasSwitch(IReadOnlyList<string>? args)
    {
        if (args == null)
        {
            return false;
        }
        foreach (var arg in args)
        {
            if (string.Equals(arg, Switch, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    public static bool SkipScreenshots(IReadOnlyList<string>? args)
    {
        if (args == null)
        {
            return false;
        }
        foreach (var arg in args)
        {
            if (string.Equals(arg, SkipScreenshotsSwitch, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    // True when a button is safe to click in a sample run. A button that writes
    // to the database, sends mail or text, reaches the network, prints, exports,
    // imports, connects, records, restores, wipes, uploads, exits, or pays is not
    // clicked. Everything else that opens another window or shows more of one is.
    public static bool IsSafeClick(string? name, string? text)
    {
        // The name and the text are matched together. An empty pair is never clicked.
        var words = ((name ?? string.Empty) + " " + (text ?? string.Empty)).Trim();
        if (words.Length == 0)
        {
            return false;
        }
        // Danger words are checked first and always win. For example, "ButtonSaveSearch" contains
        // Save and is not clicked even though it also contains Search.
        foreach (var danger in DangerWords)
        {
            if (words.Contains(danger, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }
        foreach (var safe in SafeWords)
        {
            if (HasWord(words, safe))
            {
                return true;
            }
        }
        // Anything that matches neither list is not clicked.
        return false;
    }

    // A safe word counts only as a whole word of the name or text, so "Back" is found in
    // "ButtonBack" and "Go Back" but not in "ButtonFallbackBrowse" or "ButtonBrowseBackground".
    private static bool HasWord(string words, string word)
    {
        for (int at = words.IndexOf(word, StringComparison.OrdinalIgnoreCase); at >= 0;
             at = words.IndexOf(word, at + 1, StringComparison.OrdinalIgnoreCase))
        {
            int end = at + word.Length;
            bool starts = at == 0 || !char.IsLetter(words[at - 1]) || (char.IsLower(words[at - 1]) && char.IsUpper(words[at]));
            bool ends = end == words.Length || !char.IsLetter(words[end]) || char.IsUpper(words[end]);
            if (starts && ends)
            {
                return true;
            }
        }
        return false;
    }

    // Sample text for a box, keyed on the box's name. Never a real address,
    // phone number, congregation, person, email, or church.
    public static string SampleFieldText(string? controlName)
    {
        // Checks run in order and the first match wins. For example, "TextUserEmail" gets the
        // email, "TextFirstName" gets "Helen" before the Name check, and "TextConfirm" gets the
        // password.
        var name = controlName ?? string.Empty;
        if (name.Contains("Email", StringComparison.OrdinalIgnoreCase))
        {
            return "helen.marlowe@example.org";
        }
        if (name.Contains("Password", StringComparison.OrdinalIgnoreCase) || name.Contains("Confirm", StringComparison.OrdinalIgnoreCase))
        {
            return SamplePassword;
        }
        if (name.Contains("Phone", StringComparison.OrdinalIgnoreCase) || name.Contains("Cell", StringComparison.OrdinalIgnoreCase))
        {
            return "(555) 010-2001";
        }
        if (name.Contains("User", StringComparison.OrdinalIgnoreCase))
        {
            return "sample.admin";
        }
        if (name.Contains("First", StringComparison.OrdinalIgnoreCase))
        {
            return "Helen";
        }
        if (name.Contains("Last", StringComparison.OrdinalIgnoreCase))
        {
            return "Marlowe";
        }
        if (name.Contains("Name", StringComparison.OrdinalIgnoreCase))
        {
            return "Helen Marlowe";
        }
        return "Sample";
    }

    private static readonly string[] DangerWords =
    {
        "Delete", "Remove", "Drop", "Send", "Email", "Mail", "Sms", "Print", "Upload",
        "Publish", "Pay", "Charge", "Exit", "Quit", "Close", "Cancel", "Wipe", "Erase",
        "Restore", "Backup", "Save", "Apply", "Submit", "Import", "Export", "Connect",
        "Stream", "Record", "Grant", "Reset", "Download", "Install", "Sync", "Post", "Live"
    };

    private static readonly string[] SafeWords =
    {
        "Search", "Find", "Refresh", "Reload", "Next", "Previous", "Back", "Show",
        "Hide", "Preview", "Filter", "Today", "Week", "Month", "Detail", "Expand",
        "Collapse"
    };
}
