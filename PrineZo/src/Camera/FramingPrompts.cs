namespace PrineZo.Camera
{
    /// <summary>
    /// The voice prompts a camera booth can give while it frames one person, and when to
    /// give each of them.
    ///
    /// A prompt never repeats while the same person is there: each prompt is spoken once,
    /// and the record is cleared by <see cref="Reset"/> when somebody new steps up.
    ///
    /// Three prompts are different, because the person has to hear them even if another was
    /// just spoken: a photo being taken, nobody being there, and stepping back or closer.
    /// <see cref="Interrupts"/> lists those, and <see cref="ShouldSay"/> lets them through
    /// however recently the camera spoke.
    /// </summary>
    public sealed class FramingPrompts
    {
        /// <summary>
        /// The shortest time between two prompts when the second one does not interrupt.
        /// </summary>
        public static readonly TimeSpan MinGap = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Holds every prompt spoken since the last reset; even an interrupting prompt is refused
        /// once it is in here.
        /// </summary>
        private readonly HashSet<FramingPrompt> _said = new HashSet<FramingPrompt>();
        /// <summary>
        /// MinValue makes the first non-interrupting prompt after a reset pass the gap check at
        /// once.
        /// </summary>
        private DateTime _lastUtc = DateTime.MinValue;

        /// <summary>
        /// Start with nothing spoken, so the prompts are all eligible again.
        /// </summary>
        public void Reset()
        {
            _said.Clear();
            _lastUtc = DateTime.MinValue;
        }

        /// <summary>
        /// True if the camera should speak now, and from now on counts it as spoken.
        /// </summary>
        public bool ShouldSay(FramingPrompt prompt, DateTime utcNow)
        {
            // The repeat check comes before the gap check, so an interrupting prompt is also
            // spoken only once per person.
            if (_said.Contains(prompt))
            {
                return false;
            }
            // Only non-interrupting prompts wait out the gap. Each prompt that is spoken,
            // interrupting or not, restarts the gap for the rest.
            if (!Interrupts(prompt) && utcNow - _lastUtc < MinGap)
            {
                return false;
            }

            // Recording happens only on a true answer, so a prompt refused for the gap can still
            // be spoken later.
            _said.Add(prompt);
            _lastUtc = utcNow;
            return true;
        }

        /// <summary>
        /// The prompt that fits the auto-framing stage, or null when nothing needs saying.
        /// </summary>
        public static FramingPrompt? ForStage(AutoFrameStage stage, int faces)
        {
            switch (stage)
            {
                // Both the looking and searching stages share the one prompt, so it is spoken once
                // across the two.
                case AutoFrameStage.Looking:
                case AutoFrameStage.Searching:
                    return FramingPrompt.Looking;

                // Zooming follows the same rule as turning: ask the person to face the camera only
                // once a face is in shot.
                case AutoFrameStage.Turning:
                case AutoFrameStage.Zooming:
                    // Turning with nobody in shot is the camera finding the person, and there
                    // is nothing for them to do yet.
                    return faces <= 0 ? null : FramingPrompt.FaceCamera;

                case AutoFrameStage.HoldStill:
                    return FramingPrompt.HoldStill;

                default:
                    // Any other stage has nothing to ask.
                    return null;
            }
        }

        /// <summary>The setting key a prompt's words are saved under.</summary>
        public static string Key(FramingPrompt prompt)
            => "NetworkCamera_Say_" + prompt.ToString();

        /// <summary>
        /// The prompts that are spoken however recently another prompt was.
        /// </summary>
        public static bool Interrupts(FramingPrompt prompt)
            => prompt == FramingPrompt.PhotoTaken
            || prompt == FramingPrompt.NoFace
            || prompt == FramingPrompt.StepBackOrCloser;
    }
}
