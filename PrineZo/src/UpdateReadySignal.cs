/*
 * Describes the JSON record that announces a staged update: its version, hash, Windows session,
 * writing process, time, reopen arguments and installer language. ToJson writes the record as
 * indented JSON. TryRead parses the text and checks the fields in a fixed order, stopping at the
 * first failure with a message. On success it returns the record with Reopen and Language
 * normalized. InstallerLanguage maps a culture to one of the allowed language names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    public sealed class UpdateReadySignal
    {
        /// <summary>
        /// TryRead rejects any signal whose written time is further in the past than this.
        /// </summary>
        public static readonly TimeSpan MaxAge = TimeSpan.FromHours(3);

        /// <summary>
        /// Each reopen entry must match one of these exactly, with case counting, and the empty
        /// string is accepted.
        /// </summary>
        public static readonly IReadOnlyList<string> AllowedReopenArguments = new string[]
        {
            "", "--display-role Kiosk", "--display-role Calendar", "--display-watchdog"
        };

        public static readonly IReadOnlyList<string> AllowedLanguages = new string[]
        {
            "english", "spanish", "portuguese", "korean"
        };

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("version")]
        public string Version { get; set; } = "";

        [JsonPropertyName("sha256")]
        public string Sha256 { get; set; } = "";

        [JsonPropertyName("sessionId")]
        public int SessionId { get; set; }

        [JsonPropertyName("user")]
        public string User { get; set; } = "";

        [JsonPropertyName("pid")]
        public int ProcessId { get; set; }

        [JsonPropertyName("writtenUtc")]
        public DateTime WrittenUtc { get; set; }

        [JsonPropertyName("reopen")]
        public List<string> Reopen { get; set; } = new List<string>();

        /// <summary>
        /// If the JSON has no language property, this initial value stays after deserialization.
        /// </summary>
        [JsonPropertyName("language")]
        public string Language { get; set; } = "english";

        public string ToJson()
        {
            return JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
        }

        public static bool TryRead(string json, DateTime nowUtc,
            out UpdateReadySignal signal, out string error)
        {
            // Both outputs are set first, so every early return leaves signal null and a message
            // in error.
            signal = null;
            error = "";
            if (string.IsNullOrWhiteSpace(json)) { error = "The update signal was empty."; return false; }
            UpdateReadySignal parsed;
            // Only JsonException becomes an error message here; any other exception reaches the
            // caller.
            try { parsed = JsonSerializer.Deserialize<UpdateReadySignal>(json); }
            catch (JsonException exception) { error = "The update signal could not be read. " + exception.Message; return false; }
            // A JSON null literal deserializes to null and is caught here together with a missing
            // or blank id.
            if (parsed == null || string.IsNullOrWhiteSpace(parsed.Id)) { error = "The update signal has no id."; return false; }
            Version version;
            if (!UpdateManifest.TryVersion(parsed.Version, out version)) { error = "The update signal version could not be read."; return false; }
            if (!UpdateHash.IsHexSha256(parsed.Sha256)) { error = "The update signal hash could not be read."; return false; }
            if (parsed.SessionId <= 0 || parsed.ProcessId <= 0 || string.IsNullOrWhiteSpace(parsed.User))
            {
                error = "The update signal does not name a Windows session."; return false;
            }
            // WrittenUtc is read as UTC whatever Kind it parsed with. For example, a signal
            // written at 10:00 and checked at 12:30 is 2.5 hours old and passes, while one checked
            // at 13:01 fails.
            TimeSpan age = nowUtc - DateTime.SpecifyKind(parsed.WrittenUtc, DateTimeKind.Utc);
            // A negative age of up to five minutes is allowed, which tolerates a writer clock
            // slightly ahead of this one. A time further in the future is rejected with the same
            // message.
            if (age < TimeSpan.FromMinutes(-5) || age > MaxAge)
            {
                error = "The update signal is too old."; return false;
            }
            // A JSON null for reopen becomes an empty list, which passes the loop and gives
            // callers a list to iterate.
            parsed.Reopen = parsed.Reopen ?? new List<string>();
            foreach (string argument in parsed.Reopen)
            {
                // A null entry is compared as the empty string, so it is accepted.
                if (!AllowedReopenArguments.Contains(argument ?? "", StringComparer.Ordinal))
                {
                    error = "The update signal asks to open LorleVel with arguments that are not allowed.";
                    return false;
                }
            }
            // An unknown or null language does not fail the signal and falls back to english
            // instead.
            if (!AllowedLanguages.Contains(parsed.Language ?? "", StringComparer.Ordinal))
            {
                parsed.Language = "english";
            }
            signal = parsed;
            return true;
        }

        public static string InstallerLanguage(System.Globalization.CultureInfo culture)
        {
            // Only these three keys get their own name, and any other key gives english. Every
            // result appears in AllowedLanguages, so it passes TryRead's check.
            switch (UpdateManifest.NoteKey(culture))
            {
                case "es": return "spanish";
                case "pt-BR": return "portuguese";
                case "ko": return "korean";
                default: return "english";
            }
        }
    }
}
