using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace PrineZo.CustomControls
{
    /// <summary>
    /// Tidies name entry boxes as the person leaves the box: the first letter
    /// of each word is capitalized and the rest of the text is left exactly
    /// as typed. Letters already capitalized are never lowered.
    ///
    /// Wire a box with WireFirstLetter for a field that holds one word (a
    /// first, last, or nick name) or WireEachWord for a field that holds
    /// several words (a street or a city). Each is safe to call more than
    /// once on the same box, so forms that share one set up from many
    /// constructors need no bookkeeping.
    ///
    /// The step is silent. It runs on the Validating and Leave events, both
    /// of which fire before Click, so pressing Create or tabbing across the
    /// form right after typing a word still cleans it up. It applies once
    /// per entry, on the way out, and only when the text changed since the
    /// box was entered. An optional skip delegate lets a form push the step
    /// aside while a match list is open so clicking a match is not
    /// interrupted.
    /// </summary>
    public static class EntryCapitalization
    {
        // Tracked weakly so a disposed box drops its state on its own rather
        // than staying alive for the life of the session.
        private static readonly ConditionalWeakTable<TextBox, BoxState> States =
            new ConditionalWeakTable<TextBox, BoxState>();

        /// <summary>
        /// Each wired box owns one BoxState, which lives exactly as long as the box does.
        /// </summary>
        private sealed class BoxState
        {
            /// <summary>
            /// Stays false until the box is entered or RememberCurrentText is called, so a box
            /// filled in code but never focused is never rewritten.
            /// </summary>
            public bool HasEntry;
            public bool EachWord;
            /// <summary>
            /// Set while Apply writes box.Text, so events raised by that write cannot start a
            /// second pass.
            /// </summary>
            public bool Applying;
            /// <summary>
            /// At most one deferred retry is queued per box at a time.
            /// </summary>
            public bool Deferred;
            public string ValueOnEntry = string.Empty;
            public Func<bool> Skip;
        }

        /// <summary>
        /// Capitalize the first letter of the text in a box that holds one
        /// word, such as a first, last, or nick name. The skip delegate, when
        /// given, is asked each time the box is left and can delay the step.
        /// </summary>
        public static void WireFirstLetter(TextBox box, Func<bool> skipWhen = null)
        {
            Wire(box, false, skipWhen);
        }

        /// <summary>
        /// Capitalize the first letter of every word in a box that holds
        /// several words, such as a street or a city.
        /// </summary>
        public static void WireEachWord(TextBox box, Func<bool> skipWhen = null)
        {
            Wire(box, true, skipWhen);
        }

        /// <summary>
        /// Wire a street box and a city box to capitalize every word, with
        /// no skip delegate.
        /// </summary>
        public static void WireStreetAndCity(TextBox street, TextBox city)
        {
            WireEachWord(street);
            WireEachWord(city);
        }

        /// <summary>
        /// Apply the step to a box immediately. An open match list still
        /// defers it through the skip delegate.
        /// </summary>
        public static void ApplyNow(TextBox box)
        {
            Apply(box, false);
        }

        /// <summary>
        /// Record the current text of a box as its value on entry. Called after
        /// a box has been filled from a database record, so leaving it without
        /// an edit leaves the loaded text as it is.
        /// </summary>
        public static void RememberCurrentText(params TextBox[] boxes)
        {
            if (boxes == null) return;
            foreach (TextBox box in boxes)
            {
                BoxState state;
                // A box that was never wired is ignored rather than given state.
                if (box != null && States.TryGetValue(box, out state))
                {
                    state.HasEntry = true;
                    state.ValueOnEntry = box.Text ?? string.Empty;
                }
            }
        }

        /// <summary>
        /// Produce the capitalized form of a name: the first letter of every
        /// word, where words are separated by white space, is upper-cased.
        /// Everything else is left exactly as it is, so the result differs
        /// from the input only where a lower-case start was found.
        /// </summary>
        public static string CapitalizeEachWord(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null becomes an empty string, so callers always get a non-null result.
                return value ?? string.Empty;
            }

            char[] chars = value.ToCharArray();
            bool atWordStart = true;
            bool changed = false;

            for (int i = 0; i < chars.Length; i++)
            {
                // Any white space, including tabs and line breaks, starts a new word.
                if (char.IsWhiteSpace(chars[i]))
                {
                    atWordStart = true;
                    continue;
                }

                // A word that starts with a digit or punctuation keeps its later letters as typed,
                // because atWordStart is cleared below in either case; for example "(bob" stays
                // "(bob".
                if (atWordStart && char.IsLetter(chars[i]))
                {
                    char upper = char.ToUpper(chars[i]);
                    if (upper != chars[i])
                    {
                        chars[i] = upper;
                        changed = true;
                    }
                }

                atWordStart = false;
            }

            // When nothing changed, the original string instance comes back, which makes the
            // ordinal comparison in Apply cheap.
            return changed ? new string(chars) : value;
        }

        /// <summary>
        /// Produce the capitalized form of a name whose first letter is up
        /// against the start of the text, as in a first, last, or nick name.
        /// Only that leading letter can differ from the input.
        /// </summary>
        public static string CapitalizeFirstLetter(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }

            // Leading spaces are skipped, so "  anna" becomes "  Anna"; only that first letter is
            // ever changed.
            int start = 0;
            while (start < value.Length && char.IsWhiteSpace(value[start])) start++;

            if (start >= value.Length || !char.IsLetter(value[start]))
            {
                return value;
            }

            char upper = char.ToUpper(value[start]);
            if (upper == value[start])
            {
                return value;
            }

            char[] chars = value.ToCharArray();
            chars[start] = upper;
            return new string(chars);
        }

        private static void Wire(TextBox box, bool eachWord, Func<bool> skipWhen)
        {
            if (box == null) return;

            // Already wired: update the mode and the skip delegate without
            // hooking the events a second time.
            BoxState existing;
            // Calling Wire again swaps the mode and the skip delegate; without this check each
            // call would add another set of handlers.
            if (States.TryGetValue(box, out existing))
            {
                existing.EachWord = eachWord;
                existing.Skip = skipWhen;
                return;
            }

            var state = new BoxState { EachWord = eachWord, Skip = skipWhen };
            States.Add(box, state);
            box.Enter += OnEnter;
            box.Validating += OnValidating;
            box.Leave += OnLeave;
        }

        private static void OnEnter(object sender, EventArgs e)
        {
            var box = sender as TextBox;
            BoxState state;
            if (box == null || !States.TryGetValue(box, out state)) return;

            state.HasEntry = true;
            state.ValueOnEntry = box.Text ?? string.Empty;
        }

        private static void OnValidating(object sender, CancelEventArgs e)
        {
            var box = sender as TextBox;
            // Does not set e.Cancel, so focus always moves on even if the text changes here.
            if (box != null) Apply(box, false);
        }

        private static void OnLeave(object sender, EventArgs e)
        {
            var box = sender as TextBox;
            // Runs again after Validating on the same exit; by then ValueOnEntry already equals
            // the text, so this second call does nothing.
            if (box != null) Apply(box, false);
        }

        private static void Apply(TextBox box, bool ignoreSkip)
        {
            if (box == null || box.IsDisposed || box.ReadOnly) return;

            BoxState state;
            // The Applying check stops the TextChanged and focus events raised by the write below
            // from running Apply again.
            if (!States.TryGetValue(box, out state) || state.Applying || !state.HasEntry) return;

            // An open match list claims the click that is about to arrive, so
            // the step waits out the gesture rather than racing it. ignoreSkip
            // is set by the deferred retry.
            if (!ignoreSkip && state.Skip != null && state.Skip())
            {
                ScheduleApplyAfterMatchClick(box, state);
                return;
            }

            string text = box.Text ?? string.Empty;
            // Unchanged since entry means a value loaded from the database or left alone by the
            // user is never rewritten.
            if (string.Equals(text, state.ValueOnEntry, StringComparison.Ordinal))
            {
                return;
            }

            string result = state.EachWord
                ? CapitalizeEachWord(text)
                : CapitalizeFirstLetter(text);

            if (string.Equals(result, text, StringComparison.Ordinal))
            {
                // Recording the text even when nothing changed keeps the second event on the same
                // exit from doing the work again.
                state.ValueOnEntry = text;
                return;
            }

            state.Applying = true;
            try
            {
                // Setting Text moves the caret to the start, so the position is saved first.
                int position = box.SelectionStart;
                box.Text = result;
                // Every edit keeps the same count of characters, so the caret
                // lands where it was.
                if (position >= 0 && position <= box.Text.Length)
                {
                    box.SelectionStart = position;
                }
                state.ValueOnEntry = box.Text ?? result;
            }
            finally
            {
                state.Applying = false;
            }
        }

        /// <summary>
        /// Hold the step until the click that closes an open match list has
        /// landed, then apply it. The deferral is a single posted action rather
        /// than a timer, so there is nothing left pending beyond the next
        /// pump.
        /// </summary>
        private static void ScheduleApplyAfterMatchClick(TextBox box, BoxState state)
        {
            // BeginInvoke needs a window handle; without one the step is dropped instead of
            // throwing.
            if (state.Deferred || !box.IsHandleCreated) return;

            state.Deferred = true;
            // A snapshot of the text, so the retry only runs if the match click did not replace
            // the text.
            string pending = box.Text ?? string.Empty;

            box.BeginInvoke((MethodInvoker)(() =>
            {
                state.Deferred = false;
                if (box.IsDisposed) return;

                // Leave the box alone if the text changed while the gesture
                // played out.
                if (!string.Equals(box.Text ?? string.Empty, pending, StringComparison.Ordinal))
                {
                    return;
                }

                // ignoreSkip is true so a match list that is still reported as open cannot defer
                // the step again and again.
                Apply(box, true);
            }));
        }
    }
}
