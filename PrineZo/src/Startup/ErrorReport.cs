using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace PrineZo
{
    /// <summary>Who an error report goes to: the To list and the copies.</summary>
    public sealed class ErrorReportRoute
    {
        public List<string> To { get; } = new List<string>();
        public List<string> Copy { get; } = new List<string>();
    }

    /// <summary>
    /// The rules an error report follows before it is queued: whether reporting is on, where it
    /// goes, what identifies a repeat of the same failure, and scrubbing secrets out of its text.
    /// </summary>
    public static class ErrorReport
    {
        /// <summary>How long one failure's fingerprint keeps a second dispatch of it away.</summary>
        public static readonly TimeSpan DispatchWindow = TimeSpan.FromMinutes(10);

        public const string Redacted = "[redacted]";

        private static readonly object Gate = new object();
        private static readonly Dictionary<string, DateTime> Entered = new Dictionary<string, DateTime>(StringComparer.Ordinal);
        private static bool _dispatching;

        // password=..., pwd=... inside connection strings and similar "name=value" text.
        private static readonly Regex PasswordPair = new Regex(
            @"(?i)\b(password|pwd|apppassword|apikey|api_key|secret|token)\s*=\s*[^;\s]+",
            RegexOptions.CultureInvariant);

        /// <summary>A setting left blank counts as on; "false", "0", "no" and "off" turn it off.</summary>
        public static bool ReportingIsOn(string setting)
        {
            string value = (setting ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                return true;
            }
            return !(value.Equals("false", StringComparison.OrdinalIgnoreCase)
                || value.Equals("0", StringComparison.Ordinal)
                || value.Equals("no", StringComparison.OrdinalIgnoreCase)
                || value.Equals("off", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The church's own address (when set) receives the report; LorleVel support receives it
        /// with a copy to the error inbox when sending to support is on.
        /// </summary>
        public static ErrorReportRoute Route(bool includeSupport, string customAddress)
        {
            var route = new ErrorReportRoute();
            foreach (string address in (customAddress ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string trimmed = address.Trim();
                if (trimmed.Length > 0 && !route.To.Contains(trimmed, StringComparer.OrdinalIgnoreCase))
                {
                    route.To.Add(trimmed);
                }
            }
            if (includeSupport)
            {
                if (!route.To.Contains(ErrorReportMailer.SupportAddress, StringComparer.OrdinalIgnoreCase))
                {
                    route.To.Add(ErrorReportMailer.SupportAddress);
                }
                route.Copy.Add(ErrorReportMailer.SupportCopyAddress);
            }
            return route;
        }

        /// <summary>
        /// Replaces every secret in the text, and any password-like "name=value" pair, with
        /// [redacted]. Secrets shorter than four characters are left alone, so a short common
        /// word cannot blank out the report.
        /// </summary>
        public static string Redact(string text, IEnumerable<string> secrets)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            string result = text;
            if (secrets != null)
            {
                foreach (string secret in secrets.Where(s => !string.IsNullOrEmpty(s) && s.Trim().Length >= 4)
                             .Distinct(StringComparer.Ordinal)
                             .OrderByDescending(s => s.Length))
                {
                    result = result.Replace(secret, Redacted);
                }
            }
            return PasswordPair.Replace(result, match => match.Groups[1].Value + "=" + Redacted);
        }

        /// <summary>
        /// Identifies one failure: the exception type, where it was thrown, and the message with
        /// its numbers taken out, so the same fault on different rows counts once.
        /// </summary>
        public static string Fingerprint(string message, Exception ex)
        {
            var text = new StringBuilder();
            text.Append(Normalize(message)).Append('|');
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                text.Append(current.GetType().FullName).Append('@').Append(TopFrame(current)).Append('|');
            }
            return Hash(text.ToString());
        }

        /// <summary>What the 24-hour dedupe store keys on: the failure's type and place, not its wording.</summary>
        public static string ThrottleKey(string message, Exception ex)
        {
            Exception root = ex;
            while (root?.InnerException != null)
            {
                root = root.InnerException;
            }
            string key = root == null
                ? "message|" + Normalize(message)
                : root.GetType().FullName + "|" + TopFrame(root);
            return Hash(key);
        }

        /// <summary>
        /// One report is dispatched at a time, and the same fingerprint at most once per
        /// <see cref="DispatchWindow"/>. A true answer must be followed by <see cref="Complete"/>.
        /// </summary>
        public static bool TryEnter(string fingerprint, DateTime startedUtc)
        {
            lock (Gate)
            {
                if (_dispatching)
                {
                    return false;
                }
                string key = fingerprint ?? string.Empty;
                if (Entered.TryGetValue(key, out DateTime last) && startedUtc - last < DispatchWindow)
                {
                    return false;
                }
                Entered[key] = startedUtc;
                _dispatching = true;
                return true;
            }
        }

        public static void Complete()
        {
            lock (Gate)
            {
                _dispatching = false;
            }
        }

        private static string TopFrame(Exception ex)
        {
            string trace = ex.StackTrace ?? string.Empty;
            int end = trace.IndexOf('\n');
            string first = (end < 0 ? trace : trace.Substring(0, end)).Trim();
            int inFile = first.IndexOf(" in ", StringComparison.Ordinal);
            return inFile < 0 ? first : first.Substring(0, inFile);
        }

        private static string Normalize(string message)
        {
            return Regex.Replace((message ?? string.Empty).Trim(), @"\d+", "#");
        }

        private static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                var hex = new StringBuilder(32);
                for (int index = 0; index < 16; index++)
                {
                    hex.Append(bytes[index].ToString("x2", CultureInfo.InvariantCulture));
                }
                return hex.ToString();
            }
        }
    }
}
