using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PrineZo
{
    /// <summary>
    /// The mails a member gets when a website sign-in request is decided: approved (with a
    /// temporary password) or rejected, in the language the member asked in.
    /// </summary>
    public static class MemberSignInMail
    {
        // Letters and digits that cannot be mistaken for one another when typed from a mail.
        private const string Alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";

        /// <summary>Twelve random characters from an unambiguous alphabet.</summary>
        public static string TemporaryPassword()
        {
            byte[] bytes = RandomNumberGenerator.GetBytes(12);
            var password = new StringBuilder(12);
            foreach (byte value in bytes) password.Append(Alphabet[value % Alphabet.Length]);
            return password.ToString();
        }

        public static (string Subject, string Text, string Html) Approved(string? language, string? ministry, string? name, string? email, string? password, string? website)
        {
            CultureInfo culture = Culture(language);
            string subject = string.Format(culture, Strings.Get("MemberSignInMail_ApprovedSubject", culture), ministry ?? string.Empty);
            string text = string.Format(culture, Strings.Get("MemberSignInMail_ApprovedBody", culture),
                name ?? string.Empty, ministry ?? string.Empty, email ?? string.Empty, password ?? string.Empty, website ?? string.Empty);
            return (subject, text, Html(text));
        }

        public static (string Subject, string Text, string Html) Rejected(string? language, string? ministry, string? name)
        {
            CultureInfo culture = Culture(language);
            string subject = string.Format(culture, Strings.Get("MemberSignInMail_RejectedSubject", culture), ministry ?? string.Empty);
            string text = string.Format(culture, Strings.Get("MemberSignInMail_RejectedBody", culture), name ?? string.Empty, ministry ?? string.Empty);
            return (subject, text, Html(text));
        }

        /// <summary>The member's language code, or US English when it is blank or unknown.</summary>
        private static CultureInfo Culture(string? language)
        {
            string code = (language ?? string.Empty).Trim();
            if (code.Length == 0) return CultureInfo.GetCultureInfo("en-US");
            try
            {
                return CultureInfo.GetCultureInfo(code);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.GetCultureInfo("en-US");
            }
        }

        private static string Html(string text)
            => "<html><body><p>" + WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br>") + "</p></body></html>";
    }
}
