/*
 * Builds download addresses for the manual PDFs from a folder and a language-coded file name. The
 * folder comes from a runtime override, then the app setting, then the built-in default, each
 * given a trailing slash. Language codes and captions are normalized to the four manual codes.
 * Choices feeds a language picker, and IndexOf maps a code to its position.
 */
using System.Configuration;

namespace PrineZo.HelpForms
{
    public static class UserManualLinks
    {
        public const string DefaultFolderUrl = "https://manuals.example/wp-content/uploads/2026/10/";

        public const string FolderSettingName = "UserManualDownloadFolder";

        /// <summary>
        /// Set by UseFolder; a blank value clears it so the setting or default applies again.
        /// </summary>
        private static string _folderOverride;

        public static void UseFolder(string folder)
        {
            _folderOverride = string.IsNullOrWhiteSpace(folder) ? null : WithSlash(folder);
        }

        public static string FolderUrl
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_folderOverride)) return _folderOverride;
                string configured = ConfiguredFolder();
                // An empty or missing setting falls back to the default folder.
                return configured.Length == 0 ? DefaultFolderUrl : WithSlash(configured);
            }
        }

        public static int IndexOf(string languageCode)
        {
            string code = Normalize(languageCode);
            for (int i = 0; i < Choices.Count; i++)
                if (string.Equals(Choices[i].Code, code, StringComparison.OrdinalIgnoreCase)) return i;
            // Unknown input maps to English in Normalize, so 0 is the English entry.
            return 0;
        }

        public static string FileName(string languageCode)
        {
            // Unlike the local PDF names, English here also carries its code, e.g.
            // "LorleVel-User-Manual-en.pdf".
            return "LorleVel-User-Manual-" + Normalize(languageCode) + ".pdf";
        }

        public static string UrlFor(string languageCode)
        {
            return FolderUrl + FileName(languageCode);
        }

        /// <summary>
        /// Accepts codes or the captions shown in Choices, and matches codes by prefix, so "pt-PT"
        /// and "es-MX" also map; anything else, including blank input, is English.
        /// </summary>
        public static string Normalize(string languageCode)
        {
            if (string.IsNullOrWhiteSpace(languageCode)) return UserManualLanguage.EnglishCode;
            string value = languageCode.Trim();
            if (value.StartsWith("pt", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value, "Português", StringComparison.OrdinalIgnoreCase))
                return UserManualLanguage.PortugueseCode;
            if (value.StartsWith("es", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value, "Español", StringComparison.OrdinalIgnoreCase))
                return UserManualLanguage.SpanishCode;
            if (value.StartsWith("ko", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(value, "한국어", StringComparison.OrdinalIgnoreCase))
                return UserManualLanguage.KoreanCode;
            return UserManualLanguage.EnglishCode;
        }

        /// <summary>
        /// A malformed configuration counts as no setting rather than an error.
        /// </summary>
        private static string ConfiguredFolder()
        {
            try
            {
                return (ConfigurationManager.AppSettings[FolderSettingName] ?? string.Empty).Trim();
            }
            catch (ConfigurationErrorsException)
            {
                return string.Empty;
            }
        }

        private static string WithSlash(string folder)
        {
            string value = folder.Trim();
            // "a/b" becomes "a/b/"; an empty value stays empty.
            return value.Length == 0 || value.EndsWith('/') ? value : value + "/";
        }

        public readonly record struct Choice(string Code, string Caption)
        {
            public override string ToString() => Caption;
        }

        public static IReadOnlyList<Choice> Choices { get; } = new[]
        {
            new Choice(UserManualLanguage.EnglishCode, "English"),
            new Choice(UserManualLanguage.SpanishCode, "Español"),
            new Choice(UserManualLanguage.PortugueseCode, "Português"),
            new Choice(UserManualLanguage.KoreanCode, "한국어")
        };
    }
}
