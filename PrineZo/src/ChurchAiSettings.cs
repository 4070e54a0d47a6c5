using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo
{
    /// <summary>
    /// Dictating, articles, pictures and the read-aloud voice are not one machine's speciality — a church
    /// hears one voice from the whole rota, so these settings belong to the church and follow its other
    /// settings between computers. An ordinary per-key setting would store each key on whichever computer
    /// the volunteer happened to save it on, and the next computer would keep writing its own stale copy
    /// over it.
    /// </summary>
    public sealed class ChurchAiSettings
    {
        public int ChurchId { get; set; }

        public string Provider { get; set; } = string.Empty;

        /// <summary>
        /// The church's own service key, stored with the church's other settings.
        /// </summary>
        public string Key { get; set; } = string.Empty;

        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// Each service has its own key and model. The one used depends on which service is picked right
        /// now, and switching between them must not lose the other one's key — so every service's answer
        /// is kept even while another is selected.
        /// </summary>
        public string AnthropicKey { get; set; } = string.Empty;

        public string AnthropicModel { get; set; } = string.Empty;

        public string OpenAiKey { get; set; } = string.Empty;

        public string OpenAiModel { get; set; } = string.Empty;

        public string GeminiKey { get; set; } = string.Empty;

        public string GeminiModel { get; set; } = string.Empty;

        /// <summary>
        /// The three help switches: help with words, drawing a picture, and writing. Each is kept apart
        /// because a church may want some and not the others, and an unset switch is a different answer
        /// from one turned off.
        /// </summary>
        public bool? UseHelp { get; set; }

        public bool? UseImages { get; set; }

        public bool? UseWriting { get; set; }

        public string ToneNotes { get; set; } = string.Empty;

        /// <summary>
        /// How dictation runs and how announcements are spoken.
        /// </summary>
        public string DictationEngine { get; set; } = string.Empty;

        public string AnnouncementEngine { get; set; } = string.Empty;

        /// <summary>
        /// Whether Piper was already made the speech voice once.
        /// </summary>
        public bool PiperDefaultApplied { get; set; }

        /// <summary>True when a speech or microphone choice was ever made.</summary>
        [JsonIgnore]
        public bool HasSpeechChoice => !string.IsNullOrWhiteSpace(DictationEngine)
            || !string.IsNullOrWhiteSpace(AnnouncementEngine) || PiperDefaultApplied;

        [JsonIgnore]
        public bool HasKey => !string.IsNullOrWhiteSpace(Key) || !string.IsNullOrWhiteSpace(AnthropicKey)
            || !string.IsNullOrWhiteSpace(OpenAiKey) || !string.IsNullOrWhiteSpace(GeminiKey);

        public string KeyFor(string providerId)
        {
            // A blank provider id is read as "xai", and any id that is not anthropic, openai or
            // gemini falls back to the shared Key.
            string id = string.IsNullOrWhiteSpace(providerId) ? "xai" : providerId.Trim();
            if (string.Equals(id, "anthropic", StringComparison.OrdinalIgnoreCase))
            {
                return (AnthropicKey ?? string.Empty).Trim();
            }
            if (string.Equals(id, "openai", StringComparison.OrdinalIgnoreCase))
            {
                return (OpenAiKey ?? string.Empty).Trim();
            }
            if (string.Equals(id, "gemini", StringComparison.OrdinalIgnoreCase))
            {
                return (GeminiKey ?? string.Empty).Trim();
            }
            return (Key ?? string.Empty).Trim();
        }

        /// <summary>
        /// Same choice as KeyFor: blank means "xai", and unknown ids fall back to the shared Model.
        /// </summary>
        public string ModelFor(string providerId)
        {
            string id = string.IsNullOrWhiteSpace(providerId) ? "xai" : providerId.Trim();
            if (string.Equals(id, "anthropic", StringComparison.OrdinalIgnoreCase))
            {
                return (AnthropicModel ?? string.Empty).Trim();
            }
            if (string.Equals(id, "openai", StringComparison.OrdinalIgnoreCase))
            {
                return (OpenAiModel ?? string.Empty).Trim();
            }
            if (string.Equals(id, "gemini", StringComparison.OrdinalIgnoreCase))
            {
                return (GeminiModel ?? string.Empty).Trim();
            }
            return (Model ?? string.Empty).Trim();
        }
    }

    /// <summary>
    /// A church keeps its own settings, and several churches may share the file, so the file holds every
    /// church rather than just one.
    /// </summary>
    public static class ChurchAiSettingsFile
    {
        /// <summary>
        /// Nulls are not written, and the switches left unset stay missing rather than becoming
        /// false, so unset and off stay apart.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = false,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>
        /// Church id 0 marks an unclaimed entry in the older shape, so it is never written back.
        /// </summary>
        public static string Serialize(IReadOnlyList<ChurchAiSettings> churches)
        {
            var keep = new List<ChurchAiSettings>();
            if (churches != null)
            {
                foreach (ChurchAiSettings church in churches)
                {
                    // A church with neither a key nor a speech choice has nothing for any other computer.
                    if (church != null && (church.HasKey || church.HasSpeechChoice) && church.ChurchId != 0)
                    {
                        // Clone turns null strings into empty ones, so the saved file never holds
                        // a null text field.
                        keep.Add(Clone(church));
                    }
                }
            }

            return JsonSerializer.Serialize(new Envelope { Churches = keep }, JsonOptions);
        }

        /// <summary>
        /// Reads the shared file. A file still written in the older one-key shape is kept rather than thrown
        /// away and comes back with no church id, to be claimed by the church that reads it.
        /// </summary>
        public static List<ChurchAiSettings> Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new List<ChurchAiSettings>();
            }

            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                JsonElement root = doc.RootElement;
                // Only a root with a "Churches" array is read as the many-church shape; anything
                // else is tried as one old single-church object.
                if (root.TryGetProperty("Churches", out JsonElement churches) && churches.ValueKind == JsonValueKind.Array)
                {
                    Envelope? envelope = JsonSerializer.Deserialize<Envelope>(json, JsonOptions);
                    var fromFile = new List<ChurchAiSettings>();
                    if (envelope?.Churches != null)
                    {
                        foreach (ChurchAiSettings church in envelope.Churches)
                        {
                            if (church != null)
                            {
                                fromFile.Add(church);
                            }
                        }
                    }

                    return fromFile;
                }

                ChurchAiSettings? legacy = JsonSerializer.Deserialize<ChurchAiSettings>(json, JsonOptions);
                if (legacy == null)
                {
                    return new List<ChurchAiSettings>();
                }

                // Whatever id the old object held is cleared to 0, so ForChurch can hand it to the
                // church that reads it.
                legacy.ChurchId = 0;
                return new List<ChurchAiSettings> { legacy };
            }
            catch (JsonException)
            {
                // A file that is not valid JSON yields an empty list rather than an error, so a
                // damaged file reads as no settings at all.
                return new List<ChurchAiSettings>();
            }
        }

        /// <summary>
        /// The church's own entry — or, for one saved before keys were kept per church, that one.
        /// </summary>
        public static ChurchAiSettings ForChurch(IReadOnlyList<ChurchAiSettings> churches, int churchId)
        {
            if (churches != null)
            {
                foreach (ChurchAiSettings church in churches)
                {
                    if (church != null && church.ChurchId == churchId)
                    {
                        return Clone(church);
                    }
                }

                // The unclaimed old entry is handed over only when it is the sole entry, so a file
                // already holding several churches never gives it away.
                if (churches.Count == 1 && churches[0] != null && churches[0].ChurchId == 0)
                {
                    ChurchAiSettings legacy = Clone(churches[0]);
                    legacy.ChurchId = churchId;
                    return legacy;
                }
            }

            // A church with no entry gets empty settings carrying its own id, never null.
            return new ChurchAiSettings { ChurchId = churchId };
        }

        /// <summary>
        /// The file to save back, with this church's entry replaced and every other church left as it was
        /// read. A church with neither a key nor a speech choice is left out rather than kept as an empty stub.
        /// </summary>
        public static List<ChurchAiSettings> Upsert(IReadOnlyList<ChurchAiSettings> existing, ChurchAiSettings incoming)
        {
            var result = new List<ChurchAiSettings>();
            if (existing != null && incoming != null)
            {
                foreach (ChurchAiSettings church in existing)
                {
                    // Id-0 entries are dropped here, so once a church saves, the claimed old entry
                    // leaves the file.
                    if (church == null || church.ChurchId == 0 || church.ChurchId == incoming.ChurchId)
                    {
                        continue;
                    }
                    if (church.HasKey || church.HasSpeechChoice)
                    {
                        result.Add(Clone(church));
                    }
                }
            }
            else if (existing != null)
            {
                foreach (ChurchAiSettings church in existing)
                {
                    if (church != null && church.ChurchId != 0 && (church.HasKey || church.HasSpeechChoice))
                    {
                        result.Add(Clone(church));
                    }
                }
            }

            // If incoming has no key and no speech choice, this church's entry is removed rather
            // than replaced, which is how its settings are cleared.
            if (incoming != null && (incoming.HasKey || incoming.HasSpeechChoice) && incoming.ChurchId != 0)
            {
                result.Add(Clone(incoming));
            }

            return result;
        }

        /// <summary>
        /// Every string copy becomes empty when the source is null; the nullable switches are
        /// copied as they stand.
        /// </summary>
        private static ChurchAiSettings Clone(ChurchAiSettings source)
        {
            return new ChurchAiSettings
            {
                ChurchId = source.ChurchId,
                Provider = source.Provider ?? string.Empty,
                Key = source.Key ?? string.Empty,
                Model = source.Model ?? string.Empty,
                AnthropicKey = source.AnthropicKey ?? string.Empty,
                AnthropicModel = source.AnthropicModel ?? string.Empty,
                OpenAiKey = source.OpenAiKey ?? string.Empty,
                OpenAiModel = source.OpenAiModel ?? string.Empty,
                GeminiKey = source.GeminiKey ?? string.Empty,
                GeminiModel = source.GeminiModel ?? string.Empty,
                UseHelp = source.UseHelp,
                UseImages = source.UseImages,
                UseWriting = source.UseWriting,
                ToneNotes = source.ToneNotes ?? string.Empty,
                DictationEngine = source.DictationEngine ?? string.Empty,
                AnnouncementEngine = source.AnnouncementEngine ?? string.Empty,
                PiperDefaultApplied = source.PiperDefaultApplied
            };
        }

        private sealed class Envelope
        {
            public List<ChurchAiSettings> Churches { get; set; } = new();
        }
    }
}
