using System.Collections.Generic;

namespace PrineZo.UI
{
    // Where tab lands is decided here rather than left to each control's
    // TabIndex.
    public static class LoginTabOrder
    {
        public const int Username = 0;
        public const int Password = 1;
        public const int Code = 2;
        public const int LogIn = 3;
        public const int TextCode = 4;
        public const int Setup = 5;
        public const int Church = 6;
        public const int Help = 7;
        public const int Remember = 8;

        // The next included index forward of (or back from) `current`, wrapping
        // around; -1 when none is included.
        public static int Next(int current, bool forward, IReadOnlyList<bool> included)
        {
            int count = included.Count;
            if (count == 0)
                return -1;

            int start = current >= 0 && current < count ? current : (forward ? -1 : 0);
            for (int step = 1; step <= count; step++)
            {
                int index = Mod(forward ? start + step : start - step, count);
                if (included[index])
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// C# % keeps the sign of the dividend; -1 mod 9 becomes 8.
        /// </summary>
        private static int Mod(int value, int count)
        {
            int modded = value % count;
            return modded < 0 ? modded + count : modded;
        }
    }
}
