using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// Decides which already captured pictures are kept and which are
    /// captured again.
    /// </summary>
    public static class ManualScreenshotRecapture
    {
        /// <summary>
        /// An existing file is kept when the option is on, unless the file is
        /// listed as a duplicate of another picture.
        /// </summary>
        public static bool KeepExisting(bool optionOn, bool filePresent, bool listedAsDuplicate)
        {
            return optionOn && filePresent && !listedAsDuplicate;
        }

        /// <summary>
        /// The file names of every shot that would read the same as another
        /// shot in the list.
        /// </summary>
        public static HashSet<string> DuplicateFileNames(IReadOnlyList<ManualScreenshotShot> shots)
        {
            // File names are compared without regard to case.
            var flagged = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // With fewer than two shots there is no pair to compare, so the set comes back empty.
            if (shots == null || shots.Count < 2)
            {
                return flagged;
            }

            for (var index = 0; index < shots.Count; index++)
            {
                for (var later = index + 1; later < shots.Count; later++)
                {
                    if (ManualScreenshotDuplicateCheck.PairWarning(shots[index], shots[later]) == null)
                    {
                        continue;
                    }

                    // Both shots of a matching pair are flagged, so neither existing file is kept
                    // and both are captured again.
                    flagged.Add(shots[index].FileName);
                    flagged.Add(shots[later].FileName);
                }
            }

            return flagged;
        }
    }
}
