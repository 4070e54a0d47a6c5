using System;

namespace PrineZo
{
    /// <summary>
    /// When the watcher asks a mail server again after a check has failed.
    ///
    /// The first retry comes quickly. A mailbox that is simply not reachable
    /// should not be hammered, so each consecutive failure doubles the wait,
    /// up to a cap.
    /// </summary>
    public static class FormsMailboxRetry
    {
        /// <summary>The wait after the first failure.</summary>
        public const int FirstDelayMs = 5000;

        /// <summary>
        /// The longest the wait grows to: five minutes.
        /// </summary>
        public const int MaxDelayMs = 300000;

        /// <summary>
        /// The wait before retry number <paramref name="failureCount"/>.
        ///
        /// Doubles from <see cref="FirstDelayMs"/> and tops out at
        /// <see cref="MaxDelayMs"/>.
        /// </summary>
        public static int DelayMs(int failureCount)
        {
            // A failure count below 1 is treated as the first failure.
            int failures = failureCount < 1 ? 1 : failureCount;
            // The shift is capped at 16 so it stays small. Even 5000 × 2^6 = 320000 already passes
            // the cap.
            int doublings = Math.Min(failures - 1, 16);
            long delay = (long)FirstDelayMs * (1L << doublings);
            // Example: failures 1–4 give 5000, 10000, 20000 and 40000 ms. From failure 7 on, the
            // 320000 ms result is cut to 300000.
            return delay > MaxDelayMs || delay <= 0 ? MaxDelayMs : (int)delay;
        }
    }
}
