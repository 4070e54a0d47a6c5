/*
 * Makes a help window's button a start/stop switch for reading text aloud through
 * FormVoiceSupport, and while reading shows a status in the window's LabelPageTitle, putting the
 * old title back afterwards. Per-button state lives in a ConditionalWeakTable, so it lasts as long
 * as the button without keeping it alive. Whether a button is busy is not stored: it is read from
 * its caption, which Toggle switches to StopCaption at the start. Control updates go through
 * helpers that skip disposed or handle-less controls and re-post themselves with BeginInvoke when
 * called off the button's thread.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PrineZo.HelpForms
{
    internal static class HelpAnnunciator
    {
        public static string PreparingStatus => Strings.HelpAnnunciator_Preparing;
        public const string AnnunciateCaption = "Annunciate Help";
        public static string SpeakingStatus => Strings.HelpAnnunciator_Speaking;
        public static string StopCaption => Strings.HelpAnnunciator_Stop;
        /// <summary>
        /// A button whose caption equals this also counts as busy.
        /// </summary>
        public const string SilenceCaption = "Silence";

        /// <summary>
        /// Captured, Original and Title keep the title text from before the first status change;
        /// Resting is the caption to return to; Watched marks that the FormClosed handler is
        /// already attached.
        /// </summary>
        private sealed class StatusHold
        {
            public bool Captured;
            public string Original = string.Empty;
            public string Resting = string.Empty;
            public Label Title;
            public bool Watched;
        }

        private static readonly ConditionalWeakTable<Button, StatusHold> Titles = new ConditionalWeakTable<Button, StatusHold>();

        public static void Toggle(Button button, string helpText, string restCaption = null)
        {
            if (button == null)
            {
                return;
            }

            StatusHold hold = Titles.GetOrCreateValue(button);
            // The resting caption is recorded only while idle, because when busy the caption is
            // StopCaption. Example: idle "Read aloud" is stored, the press shows Stop, and the
            // next press restores "Read aloud" instead of Stop.
            if (!IsBusy(button))
            {
                hold.Resting = string.IsNullOrWhiteSpace(restCaption) ? button.Text : restCaption;
            }
            string resting = string.IsNullOrWhiteSpace(hold.Resting) ? AnnunciateCaption : hold.Resting;

            if (IsBusy(button))
            {
                FormVoiceSupport.Instance.StopSpeaking();
                Restore(button, resting);
                return;
            }

            SetEnabled(button, false);
            ShowStatus(button, PreparingStatus);
            // Once the caption is StopCaption, IsBusy is true, so a second click stops reading
            // even before the start callback runs.
            SetCaption(button, StopCaption);
            SetEnabled(button, true);

            // Reading stops when the window is closed any way, such as by its title-bar box, not
            // only through its own Close button.
            Form window = button.FindForm();
            // The handler is attached once per button, since Watched stays set.
            if (window != null && !hold.Watched)
            {
                hold.Watched = true;
                window.FormClosed += (_, __) =>
                {
                    if (IsBusy(button)) FormVoiceSupport.Instance.StopSpeaking();
                };
            }

            // The first callback moves the title to the speaking status and the second restores
            // the button when reading ends; both do nothing once the button is disposed or no
            // longer busy, so a late callback cannot undo a stop the user already made.
            FormVoiceSupport.Instance.Say(
                helpText,
                true,
                true,
                () =>
                {
                    if (button.IsDisposed || !IsBusy(button))
                    {
                        return;
                    }
                    ShowStatus(button, SpeakingStatus);
                    SetCaption(button, StopCaption);
                    SetEnabled(button, true);
                },
                () =>
                {
                    if (button.IsDisposed || !IsBusy(button))
                    {
                        return;
                    }
                    Restore(button, resting);
                },
                error => ShowFailure(button, error));
        }

        /// <summary>
        /// A resting caption equal to one of these texts would make the button look busy forever.
        /// </summary>
        private static bool IsBusy(Button button)
        {
            return button.Text == StopCaption
                || button.Text == PreparingStatus
                || button.Text == SpeakingStatus
                || button.Text == SilenceCaption;
        }

        private static void Restore(Button button, string resting)
        {
            SetCaption(button, resting);
            SetEnabled(button, true);
            RestoreStatus(button);
        }

        /// <summary>
        /// Blank errors show nothing; others are trimmed and shown in a dialog owned by the
        /// button's form, and nothing is shown when that form is gone.
        /// </summary>
        private static void ShowFailure(Button button, string error)
        {
            if (button.IsDisposed || string.IsNullOrWhiteSpace(error))
            {
                return;
            }
            Form owner = button.FindForm();
            if (owner == null || owner.IsDisposed)
            {
                return;
            }
            OwnedDialog.ShowMessage(owner, error.Trim(), "LorleVel™", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// BeginInvoke throws InvalidOperationException when the handle goes away between the check
        /// and the post; that update is then dropped.
        /// </summary>
        private static void SetCaption(Button button, string caption)
        {
            if (button.IsDisposed || !button.IsHandleCreated)
            {
                return;
            }
            if (button.InvokeRequired)
            {
                try
                {
                    button.BeginInvoke(new Action(() => SetCaption(button, caption)));
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            if (!button.IsDisposed)
            {
                button.Text = caption;
            }
        }

        private static void SetEnabled(Button button, bool enabled)
        {
            if (button.IsDisposed || !button.IsHandleCreated)
            {
                return;
            }
            if (button.InvokeRequired)
            {
                try
                {
                    button.BeginInvoke(new Action(() => SetEnabled(button, enabled)));
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            if (!button.IsDisposed)
            {
                button.Enabled = enabled;
            }
        }

        private static void ShowStatus(Button button, string status)
        {
            if (button.IsDisposed || !button.IsHandleCreated)
            {
                return;
            }
            if (button.InvokeRequired)
            {
                try
                {
                    button.BeginInvoke(new Action(() => ShowStatus(button, status)));
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            Label title = PageTitle(button);
            if (title == null || title.IsDisposed)
            {
                return;
            }
            // Only the first status change records the title, so Original keeps the pre-reading
            // text: a title "Help" stays stored through Preparing and Speaking.
            StatusHold hold = Titles.GetOrCreateValue(button);
            if (!hold.Captured)
            {
                hold.Title = title;
                hold.Original = title.Text;
                hold.Captured = true;
            }
            title.Text = status;
        }

        private static void RestoreStatus(Button button)
        {
            if (button.IsDisposed || !button.IsHandleCreated)
            {
                return;
            }
            if (button.InvokeRequired)
            {
                try
                {
                    button.BeginInvoke(new Action(() => RestoreStatus(button)));
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            // Captured is cleared below so the next reading records the title afresh; without a
            // record there is nothing to restore.
            if (!Titles.TryGetValue(button, out StatusHold hold) || !hold.Captured)
            {
                return;
            }
            if (hold.Title != null && !hold.Title.IsDisposed)
            {
                hold.Title.Text = hold.Original;
            }
            hold.Captured = false;
        }

        private static Label PageTitle(Button button)
        {
            Form form = button.FindForm();
            if (form == null)
            {
                return null;
            }
            // Searches all child levels, because a page title can sit inside a header panel, as in
            // FormVisitorHelp; a match that is not a Label yields null.
            var found = form.Controls.Find("LabelPageTitle", true);
            return found.Length == 0 ? null : found[0] as Label;
        }
    }
}
