/*
 * Drives the OBS scripture display from the live-stream form: a passage's words are cut into
 * slides, the current slide is painted into the form's label and buttons, and the outcomes of
 * background OBS jobs are applied back on the form. The counter _obsJob tags each job, and
 * HideScriptureFromObs bumps it. A result or background hide whose job no longer matches the
 * counter is dropped, so only the newest request changes the form or OBS. Calls on the OBS client
 * are serialized through _obsClientGate. When the slide size changes, the position is kept by word
 * offset, so the same verse stays in view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using OBSWebsocketDotNet;
using PrineZo.UI;

namespace PrineZo
{
    public partial class FormLiveStream
    {
        /// <summary>
        /// Applies the outcome of one OBS job. On success the current index becomes the remembered
        /// shown index, which later failures fall back to.
        /// </summary>
        private void ApplyObsResult(int job, ScriptureObsShow.ScriptureObsResult result)
        {
            // A job older than the counter's current value is stale, and applying it would
            // overwrite state set by a newer request.
            if (job != _obsJob || IsDisposed) return;

            if (result == ScriptureObsShow.ScriptureObsResult.Shown)
            {
                _obsOnScreen = true;
                _obsShownIndex = _obsSlideIndex;
                _obsSceneSwitched = true;

                if (_obsSermonVerse)
                {
                    ScriptureListen.MarkSermonShown(_obsReference);
                }

                PaintScriptureSlide();

                // An empty note clears any earlier notice rather than leaving it on the form.
                if (_obsNote.Length > 0) ScriptureListen.ShowNotice(_obsNote, false);
                else ScriptureListen.ClearNotice();

                return;
            }

            // Nothing new became visible, so the scene still shows the slide
            // that was on it before.
            _obsSlideIndex = _obsShownIndex;
            // If nothing was ever shown, _obsShownIndex is -1, so _obsOnScreen becomes false and
            // the painted label is empty.
            _obsOnScreen = _obsShownIndex >= 0;
            PaintScriptureSlide();

            ScriptureListen.ShowNotice(ObsProblemText(result), true);
        }

        /// <summary>
        /// Scene and source failures put the configured name into the message, and every other
        /// value, including unlisted ones, gets the generic failure text.
        /// </summary>
        private static string ObsProblemText(ScriptureObsShow.ScriptureObsResult result)
        {
            switch (result)
            {
                case ScriptureObsShow.ScriptureObsResult.NotRunning:
                    return Strings.Get("ScriptureObs_NotRunning");
                case ScriptureObsShow.ScriptureObsResult.NotConnected:
                    return Strings.Get("ScriptureObs_NotConnected");
                case ScriptureObsShow.ScriptureObsResult.SceneMissing:
                    return string.Format(CultureInfo.CurrentCulture,
                        Strings.Get("ScriptureObs_SceneMissing"), ScriptureObsShow.Scene());
                case ScriptureObsShow.ScriptureObsResult.SourceMissing:
                    return string.Format(CultureInfo.CurrentCulture,
                        Strings.Get("ScriptureObs_SourceMissing"), ScriptureObsShow.Source());
                default:
                    return Strings.Get("ScriptureObs_Failed");
            }
        }

        private void HideScriptureFromObs()
        {
            // Incrementing first makes every pending job stale, so an ApplyObsResult that arrives
            // after this returns early.
            int job = Interlocked.Increment(ref _obsJob);
            _obsOnScreen = false;
            _obsPassageOpen = false;
            _obsSceneSwitched = false;
            _obsShownIndex = -1;
            _obsNote = string.Empty;
            // State is cleared before painting, so the navigation and Hide buttons turn off at
            // once, without waiting for OBS.
            _obsSlides.Clear();
            _obsWordSlides.Clear();
            _obsSlideIndex = 0;
            PaintScriptureSlide();

            Task.Run(() =>
            {
                try
                {
                    lock (_obsClientGate)
                    {
                        // Rechecked inside the lock: if a newer job bumped the counter while this
                        // one waited, this hide is skipped.
                        if (job != Volatile.Read(ref _obsJob)) return;
                        ScriptureObsShow.Hide(obs, ref _obsReturnScene);
                    }
                }
                catch (Exception exception)
                {
                    // A failure is logged and swallowed here; the form state was already reset
                    // above, so nothing on the form depends on this task.
                    SimpleFileLogger.LogError("Could not hide scripture in OBS.", exception);
                }
            });
        }

        private void OnSlideCharactersChanged()
        {
            // Skipped while the limit box is being filled, so those value changes neither save
            // settings nor re-cut slides.
            if (_fillingSlideLimit) return;

            // Remember how far into the passage we are, so the verse on
            // screen does not change when the slides re-cut.
            int wordOffset = ScriptureObsShow.OffsetOf(_obsWordSlides, _obsSlideIndex);

            ScriptureObsShow.Save(
                TextScriptureObsScene.Text,
                TextScriptureObsSource.Text,
                (int)NumberScriptureSlideCharacters.Value);
            RefreshObsNameBoxes();

            // With no passage loaded, only the settings are saved.
            if (_obsWords.Length == 0) return;

            BuildObsSlides(wordOffset);

            // An open passage sends the re-cut slide to OBS; otherwise only the form is repainted.
            if (_obsPassageOpen) QueueObsSlide();
            else PaintScriptureSlide();
        }

        // Cuts the passage into word slides and then into the lines that go on
        // screen, keeping the current slide at the given word offset.
        private void BuildObsSlides(int wordOffset)
        {
            _obsWordSlides = ScriptureObsShow.Slides(_obsWords).ToList();
            // Slides whose broadcast text comes out empty are dropped, so this list can be shorter
            // than _obsWordSlides.
            _obsSlides = _obsWordSlides
                .Select(slide => ScriptureObsShow.Broadcast(_obsReference, slide, _obsAbbreviation))
                .Where(slide => slide.Length > 0)
                .ToList();

            _obsSlideIndex = ScriptureObsShow.IndexAt(_obsWordSlides, wordOffset);
            if (_obsSlides.Count == 0)
            {
                _obsSlideIndex = 0;
                return;
            }

            // Clamps the index into the shorter list, e.g. five word slides with four non-empty
            // gives index 4, which becomes 3.
            if (_obsSlideIndex >= _obsSlides.Count) _obsSlideIndex = _obsSlides.Count - 1;
        }

        private void RememberObsNames()
        {
            // In sample mode nothing is written to the stored settings.
            if (_screenSample) return;

            ScriptureObsShow.Save(
                TextScriptureObsScene.Text,
                TextScriptureObsSource.Text,
                (int)NumberScriptureSlideCharacters.Value);
            RefreshObsNameBoxes();
        }

        // Rewriting the box in place moves the caret, so it is only done when
        // the stored value actually differs.
        private void RefreshObsNameBoxes()
        {
            string scene = ScriptureObsShow.Scene();
            string source = ScriptureObsShow.Source();

            // Ordinal comparison, so any difference, including case, triggers the rewrite.
            if (!string.Equals(TextScriptureObsScene.Text, scene, StringComparison.Ordinal))
                TextScriptureObsScene.Text = scene;
            if (!string.Equals(TextScriptureObsSource.Text, source, StringComparison.Ordinal))
                TextScriptureObsSource.Text = source;
        }

        private void PaintScriptureSlide()
        {
            int count = _obsSlides.Count;
            // Example: with 3 slides and index 3 the index is out of range, so onScreen is false
            // and the label is blank.
            bool onScreen = _obsOnScreen && count > 0 && _obsSlideIndex >= 0 && _obsSlideIndex < count;

            LabelScriptureSlide.ForeColor = Color.FromArgb(17, 17, 17);
            LabelScriptureSlide.Text = onScreen
                ? string.Format(CultureInfo.CurrentCulture,
                    Strings.Get("ScriptureObs_Slide"), _obsSlideIndex + 1, count)
                : string.Empty;

            // At index 0 of 3, Previous is off and Next is on; at index 2, only Previous is on.
            ButtonScripturePrevious.Enabled = onScreen && _obsSlideIndex > 0;
            ButtonScriptureNext.Enabled = onScreen && _obsSlideIndex + 1 < count;

            // Enabled when only the passage is open, so the verse can
            // always be taken down from here.
            ButtonScriptureHide.Enabled = _obsSceneSwitched || _obsPassageOpen;
        }

        private void MoveScriptureSlide(int step)
        {
            int next = _obsSlideIndex + step;
            // Steps past either end, or any step while nothing is on screen, are ignored; e.g.
            // index 2 of 3 with step +1 gives 3 and returns.
            if (!_obsOnScreen || next < 0 || next >= _obsSlides.Count) return;

            _obsSlideIndex = next;
            ShowCurrentScriptureSlide();
        }

        /// <summary>
        /// Returns the items of the plan chosen for now from today's plans. In sample mode, when no
        /// plan is chosen, or when the lookup throws, the result is an empty list, so scripture can
        /// carry on without a plan.
        /// </summary>
        private IReadOnlyList<WorshipPlanItem> TodayScripturePlan()
        {
            if (_screenSample) return Array.Empty<WorshipPlanItem>();

            try
            {
                return ScriptureVerseFeed.ChoosePlan(WorshipPlannerDatabase.Instance.PlansForDate(DateTime.Today), DateTime.Now)?.Items
                    ?? new List<WorshipPlanItem>();
            }
            catch (Exception exception)
            {
                SimpleFileLogger.LogError("Could not read today's plan for scripture.", exception);
                return Array.Empty<WorshipPlanItem>();
            }
        }

        private static readonly TimeSpan PowerPointEmailTimeout = TimeSpan.FromSeconds(60);

        private readonly record struct PowerPointStart(Microsoft.Office.Interop.PowerPoint.Application App, bool ShellFallback);

        private readonly record struct DeckOpen(IntPtr Window, string Failure, bool Busy, bool MissingWindow);

        /// <summary>
        /// ToString returns the caption, so a list control shows the caption while the code travels
        /// with the item.
        /// </summary>
        private sealed class PresentationChoice
        {
            public PresentationChoice(string code, string caption)
            {
                Code = code;
                Caption = caption;
            }

            public string Code { get; }
            public string Caption { get; }
            public override string ToString() => Caption;
        }
    }
}
