using System;

namespace PrineZo.UI
{
    // The keyboard choices. "Small" is half Medium and "Large" is one and a half
    // times Medium. The stored value is exactly "Large", "Medium", "Small" or
    // "LorleVel Keyboard"; anything else reads back as Medium.
    public static class KeyboardChoice
    {
        public const string Large = "Large";
        public const string Medium = "Medium";
        public const string Small = "Small";
        public const string LorleVel = "LorleVel Keyboard";

        // Relative to Medium, which is 100 on the Windows path.
        public const int MediumScalePercent = 100;
        public const int SmallScalePercent = 50;
        public const int LargeScalePercent = 150;

        // The Medium keyboard height.
        public const int MediumHeight = 320;

        public static readonly string[] Ids = { Small, Medium, Large, LorleVel };

        public static bool IsLorleVel(string stored)
        {
            return string.Equals(stored?.Trim(), LorleVel, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trims and compares without case, so " large " gives Large; null, empty or unknown text
        /// gives Medium.
        /// </summary>
        public static string Normalize(string stored)
        {
            string value = stored?.Trim() ?? string.Empty;
            if (value.Equals(Large, StringComparison.OrdinalIgnoreCase))
                return Large;
            if (value.Equals(Small, StringComparison.OrdinalIgnoreCase))
                return Small;
            if (IsLorleVel(value))
                return LorleVel;
            return Medium;
        }

        /// <summary>
        /// Accepts either a KeyboardChoiceItem or a raw string; any other object reads as null and
        /// so normalizes to Medium.
        /// </summary>
        public static string IdOf(object selected)
        {
            if (selected is KeyboardChoiceItem item)
                return Normalize(item.Id);
            return Normalize(selected as string);
        }

        // The Windows path never offers LorleVel, but a caller can still hand this a
        // stored LorleVel value, and that must size as Medium rather than read nothing.
        public static int WindowsScalePercent(string stored)
        {
            string value = Normalize(stored);
            if (value == Small)
                return SmallScalePercent;
            if (value == Large)
                return LargeScalePercent;
            return MediumScalePercent;
        }

        public static int WindowsKeyboardHeight(string stored)
        {
            // Small gives 320 × 0.5 = 160, Medium 320 and Large 320 × 1.5 = 480.
            return (int)System.Math.Round(MediumHeight * (WindowsScalePercent(stored) / 100.0));
        }
    }
}
