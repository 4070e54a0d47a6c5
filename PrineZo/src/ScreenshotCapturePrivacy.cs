/*
 * Moves the mouse pointer off the target window and swaps sensitive text box contents for
 * placeholders during capture. MaskSecrets records each matching TextBox's text and password
 * settings per root control in a weak table. It then writes either a sample playback id or a
 * masked placeholder. RestoreSecrets puts the recorded values back and clears the entry, so calls
 * pair up on the same root.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Temporary pointer placement and secret masking for screenshot capture.
/// Sensitive text boxes show placeholder values and are restored afterwards.
/// </summary>
public static class ScreenshotCapturePrivacy
{
    public const string SamplePlaybackId = "example-playback-id";
    public const string HiddenSecret = "hidden";

    public static bool IsSensitiveName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        // Case-insensitive substring checks, so any name containing one of these words counts as
        // sensitive; null or empty names never do.
        return name.Contains("Password", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Secret", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Token", StringComparison.OrdinalIgnoreCase)
            || name.Contains("ApiKey", StringComparison.OrdinalIgnoreCase)
            || name.Contains("StreamKey", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Playback", StringComparison.OrdinalIgnoreCase)
            || name.Contains("AccountSid", StringComparison.OrdinalIgnoreCase)
            || name.Contains("FlowSid", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Every name that passes this also passes IsSensitiveName, so such boxes are recorded for
    /// restore before the sample value is written.
    /// </summary>
    public static bool ShowsSampleValue(string name)
    {
        return !string.IsNullOrEmpty(name)
            && name.Contains("Playback", StringComparison.OrdinalIgnoreCase);
    }

    public static Point PointOutside(Rectangle window, Rectangle desktop)
    {
        // Tries a point 2 px inside the virtual desktop's top-left corner, then its bottom-right
        // corner, then 40 px left of the window. The last fallback, 8 px right of the window, is
        // returned without a containment check.
        var candidate = new Point(desktop.Left + 2, desktop.Top + 2);
        if (!window.Contains(candidate))
        {
            return candidate;
        }

        candidate = new Point(desktop.Right - 2, desktop.Bottom - 2);
        if (!window.Contains(candidate))
        {
            return candidate;
        }

        candidate = new Point(window.Left - 40, window.Top + 8);
        if (!window.Contains(candidate))
        {
            return candidate;
        }

        return new Point(window.Right + 8, window.Top + 8);
    }

    public static void ParkPointerOutside(Form target)
    {
        try
        {
            if (target.IsDisposed || !target.IsHandleCreated)
            {
                return;
            }

            // Any failure to set the pointer is ignored, so capture goes on with the pointer where
            // it was.
            Cursor.Position = PointOutside(target.Bounds, SystemInformation.VirtualScreen);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Keyed weakly by root control, so an entry does not keep its root alive; an entry's presence
    /// means the root is masked and not yet restored.
    /// </summary>
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, System.Collections.Generic.List<HeldSecret>> Held
        = new System.Runtime.CompilerServices.ConditionalWeakTable<Control, System.Collections.Generic.List<HeldSecret>>();

    private sealed class HeldSecret
    {
        public HeldSecret(TextBox box, string text, bool useSystemPasswordChar, char passwordChar)
        {
            Box = box;
            Text = text;
            UseSystemPasswordChar = useSystemPasswordChar;
            PasswordChar = passwordChar;
        }

        public TextBox Box { get; }
        public string Text { get; }
        public bool UseSystemPasswordChar { get; }
        public char PasswordChar { get; }
    }

    public static void MaskSecrets(Control root)
    {
        // A second mask before a restore returns early, so placeholders are never recorded as the
        // original values.
        if (root is null || Held.TryGetValue(root, out _))
        {
            return;
        }

        var held = new System.Collections.Generic.List<HeldSecret>();
        // Descendants yields the root itself and then walks depth-first, so text boxes at any
        // nesting depth are covered.
        foreach (var box in Descendants(root).OfType<TextBox>())
        {
            if (!IsSensitiveName(box.Name))
            {
                continue;
            }

            // The original text and both password settings are recorded before any change, so
            // RestoreSecrets can undo either display mode.
            held.Add(new HeldSecret(box, box.Text, box.UseSystemPasswordChar, box.PasswordChar));
            if (ShowsSampleValue(box.Name))
            {
                // The Playback text box is shown in plain text with a fixed
                // sample value.
                box.UseSystemPasswordChar = false;
                box.PasswordChar = '\0';
                box.Text = SamplePlaybackId;
            }
            else
            {
                // Same open window; only the secret value and its render path
                // change. Do not hide, move, or recreate the form.
                box.UseSystemPasswordChar = true;
                box.PasswordChar = '\u25CF';
                box.Text = HiddenSecret;
            }
        }

        Held.Add(root, held);
    }

    public static void RestoreSecrets(Control root)
    {
        if (root is null || !Held.TryGetValue(root, out var held))
        {
            return;
        }

        foreach (var entry in held)
        {
            // Boxes disposed since masking are skipped. The entry is still removed afterwards, so
            // a later MaskSecrets on this root records fresh values.
            if (entry.Box.IsDisposed)
            {
                continue;
            }

            entry.Box.Text = entry.Text;
            entry.Box.UseSystemPasswordChar = entry.UseSystemPasswordChar;
            entry.Box.PasswordChar = entry.PasswordChar;
        }

        Held.Remove(root);
    }

    private static System.Collections.Generic.IEnumerable<Control> Descendants(Control root)
    {
        yield return root;
        foreach (Control child in root.Controls)
        {
            foreach (var descendant in Descendants(child))
            {
                yield return descendant;
            }
        }
    }
}
