using System;
using System.Runtime.InteropServices;

namespace PrineZo
{
    /// <summary>
    /// The startup splash's motion, free of WinForms so it can be tested off
    /// Windows.
    /// </summary>
    public static class StartupSplashMotion
    {
        /// <summary>The logo's own fade in. Short enough to feel brisk.</summary>
        public const int FadeMilliseconds = 400;

        /// <summary>The redraw period: about sixty frames a second.</summary>
        public const int FrameMilliseconds = 16;

        /// <summary>
        /// The hand-wave loop: one full wave-up-and-back.
        /// </summary>
        public const int HandPeriodMilliseconds = 2400;

        /// <summary>
        /// How high the hand reaches, in design units before scaling; see
        /// <see cref="HandLift"/>.
        /// </summary>
        public const int HandLiftPixels = 4;

        /// <summary>The logo's height in design units, the size it was drawn at.</summary>
        public const int LogoDesignHeight = 108;

        /// <summary>One glow breath.</summary>
        public const int GlowPeriodMilliseconds = 1600;

        /// <summary>The caption's shimmer sweep: one pass across the words.</summary>
        public const int ShimmerPeriodMilliseconds = 1200;

        /// <summary>Where the shimmer is off, far enough left that nothing draws.</summary>
        public const int ShimmerHidden = int.MinValue;

        /// <summary>The SystemParametersInfo action that reads whether client-area animation is on.</summary>
        public const int AnimationSetting = 0x1042;

        /// <summary>
        /// SetLastError is on so a failure code is available after a false return.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern bool SystemParametersInfo(int action, int param, ref int value, int winIni);

        /// <summary>
        /// The logo's opacity, 0 through 1: an ease-in-ease-out over
        /// <see cref="FadeMilliseconds"/>, so it settles rather than snapping on.
        /// With <paramref name="animate"/> false it is simply on.
        /// </summary>
        public static float Fade(int elapsedMs, bool animate)
        {
            if (!animate)
            {
                return 1f;
            }

            // Zero or negative elapsed time is fully transparent.
            if (elapsedMs <= 0)
            {
                return 0f;
            }

            if (elapsedMs >= FadeMilliseconds)
            {
                return 1f;
            }

            // This is the smoothstep 3t² − 2t³. For example, 200 ms gives t = 0.5 and opacity 0.5.
            // It also starts and ends with zero slope.
            float t = elapsedMs / (float)FadeMilliseconds;
            return t * t * (3f - 2f * t);
        }

        /// <summary>
        /// The glow's strength, 0 through just under 1. It breathes between two
        /// fixed levels, and the whole breath rides on the logo's own fade so
        /// nothing glows in early. Without animation it rests at a fixed level.
        /// </summary>
        public static float Glow(int elapsedMs, bool animate)
        {
            if (!animate)
            {
                return 0.42f;
            }

            float fade = Fade(elapsedMs, true);
            // wave runs 0 to 1 over 1600 ms, so the glow runs 0.22 to 0.77. It is scaled down by
            // the fade during the first 400 ms.
            float wave = 0.5f + 0.5f * MathF.Sin(elapsedMs * (MathF.PI * 2f / GlowPeriodMilliseconds));
            return (0.22f + 0.55f * wave) * fade;
        }

        /// <summary>
        /// How far the hand is lifted above its own place, in pixels: 0 at
        /// rest, never negative, and never more than
        /// <c>4 × paintedHeight / 108</c>, so it keeps its proportion to the
        /// painted <paramref name="paintedHeight"/>.
        ///
        /// At phase zero the hand is at rest, at the midpoint it is raised to
        /// the full lift, and the cosine returns it by the same ease it went up
        /// on, so the loop is continuous where it meets itself. Motion turned
        /// off leaves it at 0.
        /// </summary>
        public static float HandLift(int elapsedMs, bool animate, int paintedHeight)
        {
            if (!animate || elapsedMs <= 0)
            {
                return 0f;
            }

            // A zero painted height would give zero lift anyway. Returning here keeps negative
            // heights from producing a downward lift.
            if (paintedHeight <= 0)
            {
                return 0f;
            }

            int period = HandPeriodMilliseconds;
            int phase = elapsedMs % period;
            // % keeps the sign of elapsedMs, so a negative remainder is moved into 0 to period-1.
            if (phase < 0)
            {
                phase += period;
            }

            // cos falls from 1 to -1 and back over a period, and 0.5 - 0.5 cos
            // is its mirror image: 0 at the start of a wave, 1 at the top, back
            // to 0 at the end, and it is 0 or above at every moment between.
            float rise = 0.5f - 0.5f * MathF.Cos(phase * (MathF.PI * 2f / period));

            // Example: a logo painted at 216 pixels gives a maximum lift of 4 × 216 / 108 = 8
            // pixels.
            float maxLift = HandLiftPixels * (paintedHeight / (float)LogoDesignHeight);
            return maxLift * rise;
        }

        /// <summary>
        /// The left edge of the shimmer band, in pixels, or
        /// <see cref="ShimmerHidden"/> when it is off. It enters from the left
        /// edge of the span and leaves past the right one.
        /// </summary>
        public static int ShimmerLeft(int elapsedMs, int span, int band, bool animate)
        {
            if (!animate || span <= 0 || band <= 0)
            {
                return ShimmerHidden;
            }

            // The band travels span + band, so it starts fully left of the span at -band and ends
            // just touching the right edge at span.
            int travel = span + band;
            int period = ShimmerPeriodMilliseconds;
            int phase = elapsedMs % period;
            // As in HandLift, a negative remainder is folded back into the period.
            if (phase < 0)
            {
                phase += period;
            }

            // A whole-number count rather than a floating fraction, so the sweep
            // reaches the right edge at exactly one period.
            return (int)((long)phase * travel / period) - band;
        }

        /// <summary>
        /// Whether Windows is set for animation. A setting that cannot be
        /// read draws the logo still rather than animating against a preference
        /// that is unknown, and says so in the log; the splash is never the
        /// place that fails startup.
        /// </summary>
        public static bool WindowsAllowsAnimation()
        {
            try
            {
                int animations = 0;
                // A false return means the setting is unknown, so the logo stays still.
                if (!SystemParametersInfo(AnimationSetting, 0, ref animations, 0))
                {
                    SimpleFileLogger.WriteWarning("The Windows animation setting could not be read. The startup splash stays still.");
                    return false;
                }

                // Any nonzero value means animation is on.
                return animations != 0;
            }
            catch (Exception exception)
            {
                SimpleFileLogger.WriteWarning("The Windows animation setting could not be read. The startup splash stays still.", exception);
                return false;
            }
        }
    }
}
