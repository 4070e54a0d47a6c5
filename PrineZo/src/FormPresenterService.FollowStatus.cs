/*
 * Turns the Auto-Follow state fields into a status-bar sentence and color, and lists the live
 * toolbar controls with a width for each. FollowStateSentence and FollowStateColor test the same
 * state keys in nearly the same order, with the hold flag or the "held" key checked first. The
 * sentence adds a microphone and speech-service check before the error and unsure keys. Width
 * helpers measure text with TextRenderer and never return less than 48.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace PrineZo;

internal sealed partial class FormPresenterService
{
    /// <summary>The status bar's Auto-Follow sentence.</summary>
    private string FollowStateSentence()
    {
        // Hold wins over every other state, so a held follow reads as held even when the key says
        // following or error.
        if (_followHold || string.Equals(_followStateKey, "held", StringComparison.Ordinal))
        {
            return Strings.Get("Presenter_FollowHeld");
        }
        if (string.Equals(_followStateKey, "complete", StringComparison.Ordinal))
        {
            return Strings.Get("Presenter_FollowComplete");
        }
        // The device and speech checks run only when _followAudio is null and FollowStripOpen()
        // returns true; otherwise the state key alone picks the sentence.
        if (_followAudio is null && FollowStripOpen())
        {
            /* The no-device case wins, since nothing can be heard until a microphone is picked;
             * then the speech-to-text service's own sentence when it is not ready. */
            if (FollowDevice() < 0)
            {
                return Strings.Get("Presenter_AutoFollowNoDevice");
            }
            var (choice, provider, _) = PresenterFollowSpeech.Current();
            if (!choice.Ready)
            {
                return PresenterFollowSpeech.Sentence(choice, provider.DisplayName);
            }
        }
        if (string.Equals(_followStateKey, "error", StringComparison.Ordinal))
        {
            return Strings.Get("Presenter_FollowError");
        }
        if (string.Equals(_followStateKey, "unsure", StringComparison.Ordinal))
        {
            return Strings.Get("Presenter_FollowUnsure");
        }
        if (string.Equals(_followStateKey, "following", StringComparison.Ordinal))
        {
            // The paint line gets one added for display, so 4 shows as 5; a negative value shows
            // as 1.
            int line = _followPaintLine >= 0 ? _followPaintLine + 1 : 1;
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Presenter_FollowFollowing"), line);
        }

        // Any other key, including null or an empty string, falls through to the listening
        // sentence.
        return Strings.Get("Presenter_FollowListening");
    }

    /// <summary>The live state's color: amber held, green following or complete, red error,
    /// amber listening and unsure.</summary>
    private Color FollowStateColor()
    {
        if (_followHold || string.Equals(_followStateKey, "held", StringComparison.Ordinal))
        {
            return Color.FromArgb(255, 210, 63);
        }
        if (string.Equals(_followStateKey, "complete", StringComparison.Ordinal))
        {
            return Color.FromArgb(134, 239, 172);
        }
        if (string.Equals(_followStateKey, "error", StringComparison.Ordinal))
        {
            return Color.FromArgb(254, 202, 202);
        }
        if (string.Equals(_followStateKey, "unsure", StringComparison.Ordinal))
        {
            return Color.FromArgb(253, 230, 138);
        }
        if (string.Equals(_followStateKey, "following", StringComparison.Ordinal))
        {
            return Color.FromArgb(134, 239, 172);
        }
        // An unrecognized key gets the same amber as held.
        return Color.FromArgb(255, 210, 63);
    }

    private List<(Control Control, int Width)> LiveControls()
    {
        // Controls are returned in this fixed order; the two seconds inputs get a fixed 88 px, and
        // the rest are measured.
        return
        [
            (_goLive, ButtonWidth(_goLive)),
            (_stop, ButtonWidth(_stop)),
            (_fadeBlackTop, ButtonWidth(_fadeBlackTop)),
            (_fadeWhiteTop, ButtonWidth(_fadeWhiteTop)),
            (_fallbackTop, ButtonWidth(_fallbackTop)),
            (_fadeLabel, TextWidth(_fadeLabel)),
            (_fadeSeconds, 88),
            (_autoFollowMaster, ButtonWidth(_autoFollowMaster)),
            (_followDelayLabel, TextWidth(_followDelayLabel)),
            (_followDelaySeconds, 88),
            (_autoReset, ButtonWidth(_autoReset)),
            (_overrideLabel, TextWidth(_overrideLabel)),
            (_overrideMode, OverrideWidth()),
        ];
    }

    private static int TextWidth(Control label)
    {
        Size measured = TextRenderer.MeasureText(label.Text, label.Font, new Size(int.MaxValue, int.MaxValue),
            TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
        // Adds an 8 px margin with a floor of 48, so a 30 px text gives 48 and a 60 px text gives
        // 68.
        return Math.Max(48, measured.Width + 8);
    }

    private int OverrideWidth()
    {
        int widest = 48;
        foreach (object item in _overrideMode.Items)
        {
            // The null fallback means a null item measures as empty text rather than throwing.
            string text = Convert.ToString(item, CultureInfo.CurrentCulture) ?? string.Empty;
            Size measured = TextRenderer.MeasureText(text, _overrideMode.Font, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            widest = Math.Max(widest, measured.Width);
        }
        // Adds 32 px to the widest item, so a 100 px item gives 132 and an empty list gives 80.
        return widest + 32;
    }
}
