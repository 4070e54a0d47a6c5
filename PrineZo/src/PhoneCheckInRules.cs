using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The rules of a phone check-in session: which kiosk it belongs to, when the code is offered,
    /// the single-use token (only its hash is stored), the page address the code carries, and the
    /// slips the church website writes back once a parent has checked children in.
    /// </summary>
    public static class PhoneCheckInRules
    {
        /// <summary>How long one code stays open, in seconds.</summary>
        public const int SessionSeconds = 600;

        /// <summary>This computer's kiosk id, cleaned the way the roll-capture token cleans a PC id.</summary>
        public static string KioskId()
        {
            return ClerkRollCaptureToken.CleanPc(Environment.MachineName);
        }

        /// <summary>The code is offered only when check-in is turned on and the internet looks reachable.</summary>
        public static bool ShouldShow(bool enabled, bool online)
        {
            return enabled && online;
        }

        /// <summary>A new random single-use token (32 bytes, URL-safe).</summary>
        public static string NewToken()
        {
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>The lowercase SHA-256 hex of the token, as the sessions table keeps it.</summary>
        public static string TokenHash(string token)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes((token ?? string.Empty).Trim()));
                var hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// The parent's page on the church website, with the token in the fragment so it never
        /// lands in a server log. Empty when the site or token is missing.
        /// </summary>
        public static string PageUrl(string site, string token)
        {
            string host = (site ?? string.Empty).Trim().TrimEnd('/');
            if (host.Length == 0 || string.IsNullOrWhiteSpace(token))
            {
                return string.Empty;
            }
            return host + "/phone-check-in/#" + Uri.EscapeDataString(token.Trim());
        }

        /// <summary>
        /// The slips in a session's result: a JSON array of objects with kind, childId, name,
        /// pickup, code, allergies and medical. Anything unreadable gives an empty list; entries
        /// that are not objects are skipped.
        /// </summary>
        public static List<PhoneCheckInSlip> ReadSlips(string json)
        {
            var slips = new List<PhoneCheckInSlip>();
            if (string.IsNullOrWhiteSpace(json))
            {
                return slips;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Array)
                    {
                        return slips;
                    }
                    foreach (JsonElement item in document.RootElement.EnumerateArray())
                    {
                        if (item.ValueKind != JsonValueKind.Object)
                        {
                            continue;
                        }
                        slips.Add(new PhoneCheckInSlip
                        {
                            Kind = Text(item, "kind", "sunday"),
                            ChildId = item.TryGetProperty("childId", out JsonElement id) && id.ValueKind == JsonValueKind.Number && id.TryGetInt32(out int value) ? value : 0,
                            Name = Text(item, "name", string.Empty),
                            Pickup = Text(item, "pickup", string.Empty),
                            Code = Text(item, "code", string.Empty),
                            Allergies = Text(item, "allergies", string.Empty),
                            Medical = Text(item, "medical", string.Empty)
                        });
                    }
                }
            }
            catch (JsonException)
            {
                slips.Clear();
            }
            return slips;
        }

        private static string Text(JsonElement item, string name, string fallback)
        {
            if (!item.TryGetProperty(name, out JsonElement value))
            {
                return fallback;
            }
            if (value.ValueKind == JsonValueKind.String)
            {
                return (value.GetString() ?? string.Empty).Trim();
            }
            return value.ValueKind == JsonValueKind.Number ? value.GetRawText() : fallback;
        }
    }
}
