using LorleVel.HostedDb;
using System;

namespace PrineZo
{
    /// <summary>
    /// The Worship Editor's plan exchange.
    /// </summary>
    public static class PresentationPcPlanTools
    {
        /// <summary>
        /// The controls a non-designated PC may not use, by designer name.
        /// </summary>
        public static readonly string[] LockedInputs = { "TextOutputFolder", "ButtonBrowseOutput", "TextEasyLibrary", "ButtonEasyLibrary", "ButtonBuildEasySchedule", "TextLibraryFolder", "ButtonBrowseLibrary", "ButtonSaveFolder" };

        // Their captions lock with them: a greyed "Output folder:" next to an open box says the
        // screen and the code disagree about what this PC does.
        public static readonly string[] LockedCaptions = { "LabelOutput", "LabelEasyLibrary", "LabelLibrary" };

        // Hidden outright on a staff PC.
        public static readonly string[] StaffControls = { "CheckAlsoSend", "ButtonSendPresentation", "ComboProMethod", "LabelPackageChurch", "TextPackageChurch", "LabelPackageEmail", "TextPackageEmail", "ButtonPackagesOnly" };

        /// <summary>
        /// Shown in place of a locked control's own tooltip on a non-presentation PC.
        /// </summary>
        public const string LockedTipKey = "Worship_PresentationPcOnly_ToolTip";

        /// <summary>Whether an input may be used on this PC; for captions pass the control they sit with.</summary>
        public static bool InputEnabled(bool thisPcIsPresentation, string controlName)
        {
            // The presentation PC locks nothing; a blank name counts as enabled.
            if (thisPcIsPresentation || string.IsNullOrEmpty(controlName))
                return true;
            // Captions are not in LockedInputs, so a caption must be checked by the name of its
            // input.
            return Array.IndexOf(LockedInputs, controlName) < 0;
        }

        /// <summary>The tooltip to show: the explanation on a locked control, the control's own one otherwise.</summary>
        public static string TipKey(bool thisPcIsPresentation, string controlName, string normalKey)
        {
            // Unlike InputEnabled, this also matches captions, so a locked caption gets the
            // explanation too.
            if (!thisPcIsPresentation && IsLocked(controlName))
                return LockedTipKey;
            return normalKey ?? string.Empty;
        }

        public static bool IsLocked(string controlName)
        {
            if (string.IsNullOrEmpty(controlName))
                return false;
            // Names match exactly, including case.
            return Array.IndexOf(LockedInputs, controlName) >= 0 || Array.IndexOf(LockedCaptions, controlName) >= 0;
        }
    }
}
