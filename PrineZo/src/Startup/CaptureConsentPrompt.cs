using System;

namespace PrineZo
{
    /// <summary>
    /// Prompts that ask a person to agree to something during a screenshot capture. A demo capture
    /// answers ordinary prompts by itself, but never these: agreeing is left to the person.
    /// </summary>
    public static class CaptureConsentPrompt
    {
        /// <summary>
        /// True for the capture's own warning before it works in the demo church, and for the
        /// feedback privacy notice. Titles are compared in full, ignoring case and outer spaces.
        /// </summary>
        public static bool IsConsentTitle(string windowText)
        {
            string title = (windowText ?? string.Empty).Trim();
            if (title.Length == 0)
                return false;
            return Same(title, Strings.Capture_DemoTitle)
                || Same(title, Strings.Get("Capture_DemoWarning"))
                || Same(title, Strings.Get("Feedback_Privacy_Form_Text"));
        }

        private static bool Same(string title, string consentTitle) =>
            !string.IsNullOrWhiteSpace(consentTitle)
            && string.Equals(title, consentTitle.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
