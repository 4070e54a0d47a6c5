using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PrineZo.UI;

public static partial class TextBoxMic
{
    /// <summary>
    /// Hands-free sessions: once turned on, a window's fields are talked into until listening is
    /// stopped, Stop is said, Save is done, the window is hidden or closes, or nothing is heard for
    /// too long.
    ///
    /// State lives in a table rather than on the form, so there is nothing extra on the form a
    /// designer watches.
    /// </summary>
    static class HandsFree
    {
        /// <summary>Milliseconds of silence after which a session ends on its own.</summary>
        const double QuietLimit = 20000;

        /// <summary>
        /// A new State is created for every Begin, so each session starts with nothing heard and
        /// the quiet clock reset.
        /// </summary>
        sealed class State
        {
            /// <summary>True once anything has been heard from this window; False means the microphone heard nothing.</summary>
            public bool HeardAnything;

            /// <summary>When anything was last heard, so a session nobody speaks into ends on its own.</summary>
            public DateTime LastSpeech = DateTime.Now;
        }

        static readonly ConditionalWeakTable<Form, State> Sessions = new ConditionalWeakTable<Form, State>();

        /// <summary>
        /// Windows whose closing and hiding are already watched, so a second session on the same
        /// window does not attach its handlers again.
        /// </summary>
        static readonly ConditionalWeakTable<Form, object> Hooked = new ConditionalWeakTable<Form, object>();

        /// <summary>True while a window is being spoken to in a session.</summary>
        public static bool IsOn(Form form)
        {
            return form != null && Sessions.TryGetValue(form, out _);
        }

        /// <summary>
        /// Starts a session for a whole form, stops it when the form closes or is hidden, and shows
        /// a short note when the system's own speech recognition is in use.
        /// </summary>
        public static void Begin(Form form)
        {
            // AddOrUpdate, so beginning again on a window already in a session resets its state.
            Sessions.AddOrUpdate(form, new State());

            // The form handlers are attached once per window, but they call StopNow, which only
            // acts while a session is on.
            if (!Hooked.TryGetValue(form, out _))
            {
                Hooked.AddOrUpdate(form, new object());

                form.FormClosing += (sender, e) => StopNow(form);
                form.VisibleChanged += (sender, e) =>
                {
                    if (!form.Visible) StopNow(form);
                };
            }

            // Without an AI provider the system's own speech is used, which recognizes names poorly,
            // so say so beside the field being spoken to.
            try
            {
                if (!DictationService.WillUseProvider())
                {
                    string line = VoiceCommands.Say("VoiceCmd_WindowsSpeechNote", "Using Windows speech. Names may not be recognized well. For best results, choose the AI provider under Dictation.");
                    SimpleFileLogger.LogWarning("Hands-free dictation is using Windows speech.");
                    // The note is anchored to the field being spoken to if there is one, otherwise
                    // to the window.
                    Control anchor = FindFocusedField(form) ?? form;
                    ToolTip note = new ToolTip { IsBalloon = true };
                    note.Show(line, anchor, 0, anchor.Height, 6000);
                    // The timer runs 500 ms longer than the 6000 ms balloon, then disposes both
                    // the timer and the tooltip so neither is left behind.
                    System.Windows.Forms.Timer gone = new System.Windows.Forms.Timer { Interval = 6500 };
                    gone.Tick += (s, args) =>
                    {
                        gone.Stop();
                        gone.Dispose();
                        note.Dispose();
                    };
                    gone.Start();
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The Windows speech note could not be shown.", ex);
            }
        }

        /// <summary>Whatever has the keyboard focus somewhere inside the window, however deep it is nested.</summary>
        static Control FindFocusedField(Form form)
        {
            Control c = form.ActiveControl;
            // Descends through nested containers such as user controls to reach the field that
            // actually holds the focus.
            while (c is ContainerControl container && container.ActiveControl != null)
            {
                c = container.ActiveControl;
            }
            return c;
        }

        static void StopNow(Form form)
        {
            // The IsOn check makes closing a window with no session a no-op, so it never stops
            // listening started elsewhere.
            if (!IsOn(form)) return;

            // The session is ended before listening stops, so the finished callback sees no
            // session and does not listen again.
            End(form);
            if (DictationService.IsListening) DictationService.Stop();
        }

        /// <summary>Ends the session and forgets what was heard.</summary>
        public static void End(Form form)
        {
            if (form != null) Sessions.Remove(form);
        }

        /// <summary>Anything at all was heard, even a command that was not followed.</summary>
        public static void Heard(Form form)
        {
            if (form == null || !Sessions.TryGetValue(form, out State state)) return;
            state.LastSpeech = DateTime.Now;
            state.HeardAnything = true;
        }

        public static bool HeardAnything(Form form)
        {
            return form != null && Sessions.TryGetValue(form, out State state) && state.HeardAnything;
        }

        public static bool QuietTooLong(Form form)
        {
            // A window with no session counts as quiet too long, so it never keeps listening.
            return form == null || !Sessions.TryGetValue(form, out State state)
                ? true
                : (DateTime.Now - state.LastSpeech).TotalMilliseconds >= QuietLimit;
        }
    }

    /// <summary>
    /// Listening, and what is done with what was heard.
    /// </summary>
    sealed partial class Mic
    {
        void Button_Click(object sender, EventArgs e)
        {
            // While anything is listening, a tap on any button stops it rather than starting
            // another listen.
            if (DictationService.IsListening)
            {
                // Tapping the button while listening stops listening and ends the session.
                HandsFree.End(_form);
                DictationService.Stop();
                return;
            }

            // A search box never starts a session; it searches once and stops.
            if (_search == null && VoiceCommands.IsEnabled(_form))
            {
                // Where voice commands are on, the microphone starts a hands-free session.
                HandsFree.Begin(_form);
            }

            Listen();
        }

        public void Listen()
        {
            if (_form.IsDisposed || _box.IsDisposed || _button.IsDisposed)
            {
                HandsFree.End(_form);
                return;
            }

            // Only one listen at a time; a second call while listening does nothing.
            if (DictationService.IsListening) return;

            HoldPrompt();

            // If listening does not start, the prompt gate is released again.
            bool listening = false;
            try
            {
                // A prompt's own words should never be recorded into the text box.
                StopPromptSpeech();

                // The box takes the focus so FindFocused and the commands act on the field being
                // listened to.
                if (_box.CanFocus && !_box.Focused) _box.Focus();

                ShowListening(true);
                DictationService.Tap(_form, Finished, _title, true);
                listening = true;
            }
            finally
            {
                if (!listening) ReleasePrompt();
            }
        }

        void HoldPrompt()
        {
            // Holding the gate while listening keeps spoken prompts from being heard into the box.
            if (!_promptHeld)
            {
                _promptHeld = true;
                MicPromptGate.Hold();
            }
        }

        void ReleasePrompt()
        {
            if (_promptHeld)
            {
                _promptHeld = false;
                MicPromptGate.Release();
            }
        }

        static void StopPromptSpeech()
        {
            try
            {
                FormVoiceSupport.Instance.StopSpeaking();
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("A spoken prompt could not be stopped before listening.", ex);
            }
        }

        void ShowListening(bool on)
        {
            if (_button.IsDisposed) return;

            if (on)
            {
                MicGlyph.ShowRecording(_button);

                if (_box is TextBox asTextBox && !asTextBox.IsDisposed)
                {
                    // The placeholder is saved only on the first call, so calling this twice while
                    // listening never saves the "Listening…" text.
                    if (_placeholder == null) _placeholder = asTextBox.PlaceholderText;
                    asTextBox.PlaceholderText = VoiceCommands.Say("VoiceCmd_Listening", "Listening…");
                }

                // The colour is saved only once as well, so a second call never saves the tint as
                // the box's own colour.
                Color back = _oldBack ?? _box.BackColor;
                if (_oldBack == null) _oldBack = back;

                _box.BackColor = Color.FromArgb(255, 247, 214);
                return;
            }

            MicGlyph.ShowReady(_button);

            if (_box is TextBox ended && !ended.IsDisposed && _placeholder != null)
            {
                ended.PlaceholderText = _placeholder;
                _placeholder = null;
            }

            if (_oldBack != null && !_box.IsDisposed)
            {
                _box.BackColor = _oldBack.Value;
                _oldBack = null;
            }
        }

        void Finished(DictationOutcome outcome)
        {
            try
            {
                // The gate is released even when handling the result throws, so prompts never stay
                // blocked.
                FinishedListening(outcome);
            }
            finally
            {
                ReleasePrompt();
            }
        }

        void FinishedListening(DictationOutcome outcome)
        {
            // A closed window gets no restoring and no prompt; the finally in Finished still
            // releases the gate.
            if (_form.IsDisposed) return;

            ShowListening(false);

            // Read before the words are handled, since a command such as Stop or Save can end the
            // session.
            bool keepGoing = HandsFree.IsOn(_form);

            if (!string.IsNullOrWhiteSpace(outcome.Text))
            {
                // If handling throws, followed stays true and the session goes on with the next
                // field.
                bool followed = true;
                try
                {
                    HandsFree.Heard(_form);
                    followed = Heard(outcome.Text);
                }
                catch (Exception ex)
                {
                    SimpleFileLogger.LogWarning("Spoken words could not be placed in " + _box.Name + ".", ex);
                }

                if (!followed) HandsFree.End(_form);
                ContinueSession();
                return;
            }

            // A user stop or a failure ends the session without any message.
            if (outcome.UserStopped || outcome.Failed)
            {
                HandsFree.End(_form);
                return;
            }

            // A recognizer time-out ends the session even if 20 seconds have not yet passed.
            if (keepGoing && !outcome.TimedOut && !HandsFree.QuietTooLong(_form))
            {
                // Nothing heard yet, but the session has not been quiet too long: listen again.
                ContinueSession();
                return;
            }

            bool heard = HandsFree.HeardAnything(_form);
            HandsFree.End(_form);

            // An outcome already explained to the user, or a session that heard something, ends
            // without a message.
            if (outcome.Explained || heard) return;

            // Heard nothing, and nothing has been heard from this window all session: the one case
            // that says anything at all, so that silence never looks the same as a microphone that
            // is not there.
            string message = DictationMessages.NoSpeechMic(outcome.TimedOut);
            PrineZoMain.Instance.PromptForResponse(_title, message, "OK", false, "", "", true, "", false);
        }

        void ContinueSession()
        {
            // A session that has ended, for example through Stop or Save, is not continued.
            if (!HandsFree.IsOn(_form)) return;

            try
            {
                // Posted, so the recognizer has finished before listening starts again. Whatever field
                // has the focus then is listened to, skipping password boxes.
                _form.BeginInvoke(new Action(() =>
                {
                    if (!HandsFree.IsOn(_form) || _form.IsDisposed) return;

                    SkipPasswords(_form);

                    // The button of the newly focused field listens next; if that field has none,
                    // this box listens again.
                    Mic next = MicFor(FindFocused(_form)) ?? this;
                    next.Listen();
                }));
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("Hands-free listening could not continue.", ex);
                HandsFree.End(_form);
            }
        }

        /// <summary>
        /// Acts on what was heard. Returns false when the session should close.
        /// </summary>
        bool Heard(string heard)
        {
            // For a search box, anything but Clear is put in the box and searched, and the session
            // always ends.
            if (_search != null)
            {
                if (_box is TextBox search)
                {
                    if (VoiceCommands.Match(heard) == VoiceCommand.Clear)
                    {
                        search.Clear();
                        search.Focus();
                        return false;
                    }
                    else
                    {
                        search.Text = Clean(search, heard);
                        search.SelectionStart = search.Text.Length;
                    }
                    _search();
                    return false;
                }
            }

            // Without voice commands the words are typed into this box and the focus moves on, and
            // the session ends.
            if (!VoiceCommands.IsEnabled(_form))
            {
                Insert(_box, heard);
                _form.SelectNextControl(_box, forward: true, tabStopOnly: true, nested: true, wrap: true);
                return false;
            }

            Control target = _box;
            {
                Control focused = FindFocused(_form);
                // A field with the focus that has its own button receives the words, since
                // commands may have moved the focus away from this box.
                if (focused != null && MicFor(focused) != null) target = focused;
            }

            VoiceCommand first = VoiceCommands.Match(heard);
            if (first == VoiceCommand.Stop) return false;

            // A toggle spoken on its own is acted on and the session goes on.
            if (VoiceCommands.TryToggle(_form, heard)) return true;
            if (first == VoiceCommand.Confirm || first == VoiceCommand.Cancel)
            {
                VoiceCommands.TryRun(_form, target, heard);
                return true;
            }

            // Words that name another field's label move there instead of being typed.
            if (first == VoiceCommand.Field)
            {
                Control named = VoiceFields.FindByLabel(_form, heard, Fields(_form));
                if (named != null)
                {
                    // A label alone moves to that field unless it is the field already being
                    // filled; then it is typed as words.
                    if (VoiceFields.AsksToNavigate(heard) || !ReferenceEquals(named, target))
                    {
                        named.Focus();
                        return true;
                    }
                }

                if (VoiceFields.AsksToNavigate(heard))
                {
                    SimpleFileLogger.LogWarning("Spoken field name did not match a label: " + VoiceFields.StripNavigation(heard));
                    VoiceCommands.ShowNote(_form, "VoiceCmd_NoField", "No field with that name was found on this window.");
                    return true;
                }
            }

            bool focusMoved = false;

            // Split breaks the words into runs of text and commands, which are handled in order.
            foreach ((VoiceCommand kind, string text) in VoiceCommands.Split(heard))
            {
                if (kind == VoiceCommand.Field)
                {
                    Insert(target, text);
                    // Words typed after a command mean the focus moves on at the end.
                    focusMoved = false;
                    continue;
                }

                focusMoved = true;

                if (kind == VoiceCommand.Stop) return false;
                // The session goes on only if saving did not go ahead.
                if (kind == VoiceCommand.Save) return !VoiceCommands.SaveWithQuestion(_form);

                VoiceCommands.TryRun(_form, target, VoiceCommands.WordFor(kind));

                // Next and Back move the focus; a password box landed on is skipped in the same
                // direction, and the words that follow go to the field reached.
                if (kind == VoiceCommand.Next || kind == VoiceCommand.Back)
                {
                    Control moved = FindFocused(_form);
                    if (moved != null && !ReferenceEquals(moved, target))
                    {
                        SkipPasswords(_form, kind == VoiceCommand.Next);
                        target = FindFocused(_form) ?? moved;
                    }
                }
            }

            // When the last thing said was a command, the focus is left where it put it.
            if (!focusMoved)
            {
                // Words were typed last, so the next field is up.
                _form.SelectNextControl(target, forward: true, tabStopOnly: true, nested: true, wrap: true);
                SkipPasswords(_form);
            }

            return true;
        }

        /// <summary>
        /// Moves the focus past password boxes in the given direction, so voice never lands in one.
        /// Bounded, so a window made only of password boxes does not loop forever.
        /// </summary>
        static void SkipPasswords(Form form, bool forward = true)
        {
            // 20 steps at most: a window of only password boxes would otherwise cycle through them
            // forever.
            for (int guard = 0; guard < 20; guard++)
            {
                Control now = FindFocused(form);
                if (!(now is TextBox box) || !IsPassword(box)) break;

                form.SelectNextControl(box, forward, tabStopOnly: true, nested: true, wrap: true);
            }
        }

        static Control FindFocused(Control root)
        {
            Control c = (root as ContainerControl)?.ActiveControl;
            while (c is ContainerControl container && container.ActiveControl != null)
            {
                c = container.ActiveControl;
            }
            return c;
        }

        void Insert(Control target, string text)
        {
            // Neither a list, a date, nor a box takes words while disabled.
            if (!target.Enabled) return;

            if (target is ComboBox combo)
            {
                if (!VoiceFields.Choose(combo, text))
                {
                    SimpleFileLogger.LogWarning("Spoken choice did not match a list item in " + combo.Name + ".");
                    VoiceCommands.ShowNote(_form, "VoiceCmd_NoMatch", "That is not one of the choices in this list. Say it again, or tap the list to choose.");
                }
                return;
            }

            if (target is DateTimePicker picker)
            {
                if (!VoiceFields.SetDate(picker, text))
                {
                    SimpleFileLogger.LogWarning("Spoken date could not be read for " + picker.Name + ".");
                    VoiceCommands.ShowNote(_form, "VoiceCmd_NoDate", "That date was not clear. Say the month, day, and year, such as March 5, 2015.");
                }
                return;
            }

            if (!(target is TextBoxBase box) || box.ReadOnly) return;

            string clean = Clean(box, text);
            // Words that clean to nothing leave the box's text as it was.
            if (clean.Length == 0) return;

            // Numbers, emails, phones and zips replace the box's text rather than being inserted at the caret.
            if (KindOf(box) != FieldKind.Text)
            {
                box.Text = clean;
                box.SelectionStart = box.Text.Length;
                return;
            }

            CaretInsert.Into(box, clean);
        }
    }
}
