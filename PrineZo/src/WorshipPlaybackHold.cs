using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Process-wide reference count of media paths being played. Paths are trimmed and compared
    /// case-insensitively, so "A.mp4" and " a.mp4" share one count.
    /// </summary>
    public static class WorshipPlaybackHold
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<string, int> Playing
            = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// True while any path holds at least one Enter that has no matching Leave.
        /// </summary>
        public static bool IsBusy { get { lock (Gate) return Playing.Count > 0; } }

        /// <summary>
        /// Forget every recorded playback. The hold is process-global and persists
        /// for the life of the process, so a unit test that plays stub media would
        /// leak its hold into the next test and flip the gate on unrelated assertions.
        /// Tests call this before exercising the hold; production code never does.
        /// </summary>
        public static void ResetForTests()
        {
            lock (Gate) Playing.Clear();
        }

        public static bool IsPlaying(string path)
        {
            string key = Key(path);
            if (key.Length == 0) return false;
            lock (Gate) return Playing.ContainsKey(key);
        }

        public static void Enter(string path)
        {
            string key = Key(path);
            if (key.Length == 0) return;
            // Each Enter adds one to the count, so nested plays of the same file need a matching
            // Leave apiece.
            lock (Gate) { Playing.TryGetValue(key, out int count); Playing[key] = count + 1; }
        }

        public static void Leave(string path)
        {
            string key = Key(path);
            if (key.Length == 0) return;
            lock (Gate)
            {
                // A Leave with no matching Enter does nothing; the count never goes below zero.
                if (!Playing.TryGetValue(key, out int count)) return;
                if (count <= 1) Playing.Remove(key); else Playing[key] = count - 1;
            }
        }

        /// <summary>
        /// A null or blank path becomes empty, and every public member ignores it.
        /// </summary>
        private static string Key(string path) => (path ?? string.Empty).Trim();
    }
}
