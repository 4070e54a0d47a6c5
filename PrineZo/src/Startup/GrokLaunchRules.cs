using System;
using System.IO;

namespace PrineZo
{
    /// <summary>
    /// Rules for the developer's Grok: the saved way to open it (a program on this PC or a web
    /// address) and the Grok account a user's row may carry. A Grok account can grant developer
    /// rights (<see cref="DeveloperGrantSources"/>), so only a developer may set one.
    /// </summary>
    public static class GrokLaunchRules
    {
        /// <summary>The longest account kept; an email address is at most 254 characters.</summary>
        public const int MaxAccountLength = 254;

        /// <summary>What a saved launch setting names. Blank is Missing.</summary>
        public static GrokLaunchKind KindOf(string? value)
        {
            string text = (value ?? string.Empty).Trim();
            if (text.Length == 0)
                return GrokLaunchKind.Missing;
            if (Uri.TryCreate(text, UriKind.Absolute, out Uri? uri)
                && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp)
                && !string.IsNullOrEmpty(uri.Host))
                return GrokLaunchKind.Url;
            if (IsProgramPath(text))
                return GrokLaunchKind.Application;
            return GrokLaunchKind.Missing;
        }

        /// <summary>
        /// Blank clears the setting and is allowed; otherwise it must be a web address or a full
        /// path to a program (.exe). The program need not exist yet.
        /// </summary>
        public static bool IsAllowedSetting(string? value)
        {
            string text = (value ?? string.Empty).Trim();
            return text.Length == 0 || KindOf(text) != GrokLaunchKind.Missing;
        }

        /// <summary>
        /// Only a developer sets a Grok account: their own anywhere, anyone's from Manage
        /// Developers. A target id of 0 or less is never edited.
        /// </summary>
        public static bool CanEditAccount(bool actorIsDeveloper, int actorUserId, int targetUserId, bool fromManageDevelopers)
        {
            if (!actorIsDeveloper || targetUserId <= 0)
                return false;
            return fromManageDevelopers || (actorUserId > 0 && actorUserId == targetUserId);
        }

        /// <summary>
        /// Trims the account; blank gives an empty account (clearing it). Refused: longer than
        /// <see cref="MaxAccountLength"/>, or holding spaces, quotes or control characters.
        /// </summary>
        public static bool TryNormalizeAccount(string? account, out string stored)
        {
            stored = string.Empty;
            string text = (account ?? string.Empty).Trim();
            if (text.Length == 0)
                return true;
            if (text.Length > MaxAccountLength)
                return false;
            foreach (char c in text)
            {
                if (char.IsWhiteSpace(c) || char.IsControl(c) || c == '\'' || c == '"' || c == '`')
                    return false;
            }
            stored = text;
            return true;
        }

        private static bool IsProgramPath(string text)
        {
            try
            {
                return Path.IsPathRooted(text)
                    && string.Equals(Path.GetExtension(text), ".exe", StringComparison.OrdinalIgnoreCase);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
