namespace PrineZo.HelpForms
{
    /// <summary>
    /// The plain text of the license terms and privacy policy shown in the Licenses window. The
    /// full documents are published online; this copy of the program carries a pointer to them.
    /// </summary>
    internal static class LorleVelLegalText
    {
        public const string LicenseTermsUrl = "https://vendor.example/license-terms";
        public const string PrivacyPolicyUrl = "https://vendor.example/privacy";

        public static string LicenseTermsPlain =>
            "LorleVel™ License Terms\n\nThe license terms that apply to this copy of the program are published at:\n"
            + LicenseTermsUrl + "\n\nUsing the program means accepting those terms.";

        public static string PrivacyPolicyPlain =>
            "LorleVel™ Privacy Policy\n\nThe privacy policy that applies to this copy of the program is published at:\n"
            + PrivacyPolicyUrl;
    }
}
