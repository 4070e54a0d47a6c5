using System.Windows.Forms;

namespace PrineZo;

/// <summary>
/// Which engine hears the microphone in a dictation pad.
///
/// The list is closed on purpose: a setting this version does not know is read
/// as Windows speech rather than nothing. Routed rather than local speech remains
/// a separate decision, because the provider may bill per request; this control
/// only points the choice at an engine.
/// </summary>
public static class DictationEngines
{
    /// <summary>The setting text for the Windows speech engine.</summary>
    public const string Windows = "windows";

    /// <summary>The setting text for the church's selected AI provider.</summary>
    public const string Provider = "provider";

    /// <summary>
    /// Labels sit in combo order: Windows at index 0, provider at index 1.
    /// </summary>
    public const string WindowsLabel = "Windows speech";
    public const string ProviderLabel = "Selected AI provider";

    /// <summary>Reads a saved choice, anything but the provider choice being the Windows speech engine.</summary>
    public static string Normalize(string saved)
    {
        // Matching is trimmed and case-insensitive, so " Provider " reads as the provider; null,
        // empty or unknown text reads as Windows.
        return string.Equals((saved ?? string.Empty).Trim(), Provider, StringComparison.OrdinalIgnoreCase)
            ? Provider
            : Windows;
    }

    public static int ToCombo(string saved) => Normalize(saved) == Provider ? 1 : 0;

    /// <summary>
    /// Any index but 1, including -1 for no selection, maps to Windows.
    /// </summary>
    public static string FromCombo(int index) => index == 1 ? Provider : Windows;
}

/// <summary>
/// Which engine actually hears the microphone, and what to say when the
/// church's own choice cannot be used.
///
/// Why it exists: no AI key is saved on a fresh church, so a church that
/// switched the pad to the provider must still be heard, through Windows
/// speech, and told why. The decision is kept pure so it can be checked
/// without a microphone, a key, or Windows.
/// </summary>
public static class DictationPlan
{
    /// <summary>The sentence an empty key earns, telling the church where the real choice is.</summary>
    public const string NoKeyNotice =
        "No API key is saved, so LorleVel™ is using Windows speech. Add a key on App Settings, AI Services, if you want the selected AI provider to hear the microphone. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>The selected provider does not transcribe speech.</summary>
    public const string ProviderGapNotice =
        "The selected AI provider does not transcribe speech, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>The provider call failed, so the recording goes through Windows speech.</summary>
    public const string CallFailedNotice =
        "The AI provider could not transcribe that recording, so LorleVel™ is using Windows speech. xAI bills the church directly at xAI's rates. LorleVel™ does not add a charge.";

    /// <summary>
    /// Decides the hearing path for one recording.
    /// </summary>
    /// <param name="savedEngine">DictationEngines text as the church saved it.</param>
    /// <param name="keyPresent">Whether the saved key is usable.</param>
    /// <param name="providerSupportsSpeech">Whether the selected provider transcribes speech.</param>
    public static Choice Choose(string savedEngine, bool keyPresent, bool providerSupportsSpeech)
    {
        // Windows speech chosen needs no notice, so the default Choice carries an empty Notice.
        if (DictationEngines.Normalize(savedEngine) != DictationEngines.Provider)
        {
            return new Choice();
        }
        // The key is checked before provider capability, so a church with neither hears only the
        // missing key notice.
        if (!keyPresent)
        {
            return new Choice { Notice = NoKeyNotice };
        }
        if (!providerSupportsSpeech)
        {
            return new Choice { Notice = ProviderGapNotice };
        }
        // Only this path uses the provider, and it always allows falling back to Windows speech
        // after a failed call.
        return new Choice { UseProvider = true, FallBackAfterFailure = true };
    }

    public sealed class Choice
    {
        /// <summary>Record through the selected provider.</summary>
        public bool UseProvider { get; init; }
        /// <summary>When the provider call fails, the finished recording still goes through Windows speech.</summary>
        public bool FallBackAfterFailure { get; init; }
        /// <summary>What to tell the church when the choice was not honoured.</summary>
        public string Notice { get; init; } = string.Empty;
    }
}

/// <summary>
/// Where dictated text goes in a text box: at the caret, replacing any selection,
/// rather than at the end. An empty hearing touches nothing.
/// </summary>
public static class CaretInsert
{
    /// <summary>
    /// Puts hearing text where the cursor sits and returns the new text and caret. A caret not
    /// opening a new word gets a separating space. A selection is replaced outright, since
    /// whatever was highlighted is what the church asked to be changed.
    /// </summary>
    public static (string, int) Apply(string current, int selectionStart, int selectionLength, string insertion)
    {
        // Null text becomes empty; the inserted text is trimmed, so a whitespace-only hearing
        // changes nothing.
        var text = current ?? string.Empty;
        var insert = (insertion ?? string.Empty).Trim();
        if (insert.Length == 0)
        {
            // Even with nothing to insert the caret is clamped to the text, so a stale selection
            // start cannot point past the end.
            var unchanged = selectionStart < 0 ? text.Length : Math.Min(selectionStart, text.Length);
            return (text, unchanged);
        }

        var caret = selectionStart < 0 ? text.Length : Math.Min(selectionStart, text.Length);
        var removed = selectionLength < 0 ? 0 : selectionLength;
        // A selection past the end is cut back, e.g. text length 5, caret 3, length 10 removes
        // only 2 characters.
        if (caret + removed > text.Length)
        {
            removed = text.Length - caret;
        }
        // A space is added only for a bare caret after a non-space character; a replaced selection
        // takes the text as it stands.
        if (caret > 0 && removed == 0 && !char.IsWhiteSpace(text[caret - 1]))
        {
            insert = " " + insert;
        }
        var rest = text.Remove(caret, removed).Insert(caret, insert);
        // The caret ends after the inserted text, including any added space: inserting "amen" at 5
        // in "Hello" returns caret 10.
        return (rest, caret + insert.Length);
    }

    public static void Into(Control control, string insertion)
    {
        // Only text boxes are handled; any other control, a disposed box or blank text is left
        // alone.
        if (control is not TextBoxBase box || box.IsDisposed || string.IsNullOrWhiteSpace(insertion))
        {
            return;
        }
        var (rest, caret) = Apply(box.Text, box.SelectionStart, box.SelectionLength, insertion);
        box.Text = rest;
        // Clamped again in case setting Text changed its length, such as a MaxLength cut.
        var at = Math.Min(Math.Max(0, caret), box.Text.Length);
        box.SelectionStart = at;
        box.SelectionLength = 0;
        if (box.CanFocus)
        {
            box.Focus();
        }
    }
}
