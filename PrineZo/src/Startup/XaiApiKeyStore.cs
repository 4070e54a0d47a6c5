/*
 * Keeps this PC's AI provider choice, per-provider keys and models, helper switches, tone notes
 * and speech engines in one file encrypted with Windows data protection. Every getter decrypts and
 * deserializes the whole file again under Gate. Every setter goes through Update, which reads the
 * current settings, applies one change, then encrypts and writes everything back. Any read failure
 * is logged and gives the defaults in Stored, so callers never see an exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// This PC's AI settings (the xAI key file and the other providers): the chosen provider, each
/// provider's key and model, which helpers are on, the tone notes and the speech engines. Kept
/// together in ai-settings.bin, sealed for this PC, because the keys are secrets.
/// </summary>
public static class XaiApiKeyStore
{
    private const string FileName = "ai-settings.bin";
    private const string XaiId = "xai";
    /// <summary>
    /// Files are sealed with these bytes, so changing them makes every existing file unreadable,
    /// and reads then fall back to defaults.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("PrineZo-ai-settings-v1");
    /// <summary>
    /// Monitor locks are reentrant, which lets Update hold Gate while calling Read, which takes it
    /// again on the same thread.
    /// </summary>
    private static readonly object Gate = new();

    // The names a settings file or App Settings export carries the keys under.
    private static readonly Dictionary<string, string> ExportNames = new(StringComparer.Ordinal)
    {
        ["XaiApiKey"] = XaiId,
        ["AnthropicApiKey"] = "anthropic",
        ["OpenAiApiKey"] = "openai",
        ["GeminiApiKey"] = "gemini",
    };

    /// <summary>
    /// The property initializers are the defaults: xAI provider, all helpers on and Windows
    /// dictation. They apply when the file is missing, unreadable or lacks a property.
    /// </summary>
    private sealed class Stored
    {
        public string Provider { get; set; } = XaiId;
        public Dictionary<string, string> Keys { get; set; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Models { get; set; } = new(StringComparer.OrdinalIgnoreCase);
        public bool UseHelp { get; set; } = true;
        public bool UseImages { get; set; } = true;
        public bool UseWriting { get; set; } = true;
        public string ToneNotes { get; set; } = string.Empty;
        public string DictationEngine { get; set; } = DictationEngines.Windows;
        public string AnnouncementEngine { get; set; } = string.Empty;
        // Set by a save, so a Windows choice made since then is not read as the old default.
        public bool AnnouncementEngineChosen { get; set; }
    }

    /// <summary>The xAI key.</summary>
    public static string ReadKey() => ReadProviderKey(XaiId);

    /// <summary>The xAI key as the file holds it, read without changing anything.</summary>
    public static string PeekKey() => ReadKey();

    public static string ReadProviderKey(string providerId)
    {
        Stored stored = Read();
        // The id is trimmed, and the lookup ignores case because Read rebuilds Keys with
        // OrdinalIgnoreCase, so " XAI " finds a key stored under "xai". A missing id gives an
        // empty string.
        return stored.Keys.TryGetValue((providerId ?? string.Empty).Trim(), out string key) ? (key ?? string.Empty).Trim() : string.Empty;
    }

    public static string ReadProviderModel(string providerId)
    {
        Stored stored = Read();
        return stored.Models.TryGetValue((providerId ?? string.Empty).Trim(), out string model) ? (model ?? string.Empty).Trim() : string.Empty;
    }

    /// <summary>
    /// Provider can still be null when the JSON holds an explicit null, hence the fallback.
    /// </summary>
    public static string ReadProvider() => Read().Provider ?? XaiId;

    public static bool ReadUseHelp() => Read().UseHelp;

    public static bool ReadUseImages() => Read().UseImages;

    public static bool ReadUseWriting() => Read().UseWriting;

    public static string ReadToneNotes() => Read().ToneNotes ?? string.Empty;

    public static string ReadDictationEngine() => DictationEngines.Normalize(Read().DictationEngine);

    /// <summary>The announcement engine exactly as saved; empty until one is chosen.</summary>
    public static string ReadStoredAnnouncementEngine() => Read().AnnouncementEngine ?? string.Empty;

    /// <summary>The announcement engine to use: one never chosen, or Windows stored before any choice was saved, reads as Piper.</summary>
    public static string ReadAnnouncementChoice()
    {
        Stored stored = Read();
        string engine = (stored.AnnouncementEngine ?? string.Empty).Trim();
        // The engine is used as stored only once a save has set the flag and the name is not
        // blank. Saving an empty engine sets the flag but still goes through MigrateDefault.
        return stored.AnnouncementEngineChosen && engine.Length > 0 ? engine : AnnouncementEngines.MigrateDefault(engine);
    }

    public static void SaveDictationEngine(string engine)
    {
        Update(stored => stored.DictationEngine = (engine ?? string.Empty).Trim());
    }

    public static void SaveAnnouncementEngine(string engine)
    {
        // Setting the flag here is what makes ReadAnnouncementChoice return this engine instead of
        // migrating it.
        Update(stored => { stored.AnnouncementEngine = (engine ?? string.Empty).Trim(); stored.AnnouncementEngineChosen = true; });
    }

    /// <summary>Everything the AI setup page edits, saved together.</summary>
    public static void SaveBundle(string providerId, IReadOnlyDictionary<string, string> keys, IReadOnlyDictionary<string, string> models,
        bool useHelp, bool useImages, string dictationEngine, string announcementEngine, bool useWriting, string toneNotes)
    {
        // Keys and Models are replaced wholesale, so a provider missing from the passed
        // dictionaries loses its stored key or model. The dictation engine is stored as given and
        // only normalized when read.
        Update(stored =>
        {
            stored.Provider = string.IsNullOrWhiteSpace(providerId) ? XaiId : providerId.Trim();
            stored.Keys = Copy(keys);
            stored.Models = Copy(models);
            stored.UseHelp = useHelp;
            stored.UseImages = useImages;
            stored.UseWriting = useWriting;
            stored.DictationEngine = (dictationEngine ?? string.Empty).Trim();
            stored.AnnouncementEngine = (announcementEngine ?? string.Empty).Trim();
            stored.AnnouncementEngineChosen = true;
            stored.ToneNotes = toneNotes ?? string.Empty;
        });
    }

    /// <summary>Takes the keys a settings file carries (XaiApiKey, AnthropicApiKey, OpenAiApiKey, GeminiApiKey); blank ones are skipped.</summary>
    public static void ImportKeys(IReadOnlyDictionary<string, string> secrets)
    {
        if (secrets == null)
        {
            return;
        }
        // Unlike SaveBundle, this merges: providers whose export name is absent or blank keep
        // their stored key. For example, {"OpenAiApiKey": " abc "} sets Keys["openai"] to "abc"
        // and leaves the rest alone.
        Update(stored =>
        {
            foreach (KeyValuePair<string, string> name in ExportNames)
            {
                if (secrets.TryGetValue(name.Key, out string key) && !string.IsNullOrWhiteSpace(key))
                {
                    stored.Keys[name.Value] = key.Trim();
                }
            }
        });
    }

    /// <summary>
    /// Pairs with a blank key or value are dropped. Keys that match after trimming, ignoring case,
    /// collapse into one entry, and the last one enumerated wins; for example, "Gemini" then
    /// "gemini " leaves a single "gemini" entry.
    /// </summary>
    private static Dictionary<string, string> Copy(IReadOnlyDictionary<string, string> values)
    {
        var copy = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (values != null)
        {
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (!string.IsNullOrWhiteSpace(pair.Key) && !string.IsNullOrWhiteSpace(pair.Value))
                {
                    copy[pair.Key.Trim()] = pair.Value.Trim();
                }
            }
        }
        return copy;
    }

    private static Stored Read()
    {
        lock (Gate)
        {
            try
            {
                string path = PrineZoDataFolder.NewestExisting(FileName);
                if (!File.Exists(path))
                {
                    return new Stored();
                }
                // LocalMachine scope lets any account on this PC decrypt the file. A file copied
                // from another PC fails here and reads as defaults.
                byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(path), Entropy, DataProtectionScope.LocalMachine);
                Stored stored = JsonSerializer.Deserialize<Stored>(Encoding.UTF8.GetString(plain)) ?? new Stored();
                // The deserializer builds these with the default case-sensitive comparer.
                // Rebuilding them restores case-insensitive lookups and turns a JSON null into an
                // empty map. Keys that differ only in case make this constructor throw, and that
                // file then reads as defaults.
                stored.Keys = new Dictionary<string, string>(stored.Keys ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
                stored.Models = new Dictionary<string, string>(stored.Models ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
                return stored;
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The AI settings could not be read.", ex);
                return new Stored();
            }
        }
    }

    private static void Update(Action<Stored> change)
    {
        lock (Gate)
        {
            try
            {
                // Because this starts from what Read returns, an unreadable file is saved back as
                // the defaults plus this change.
                Stored stored = Read();
                change(stored);
                byte[] sealedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(stored)), Entropy, DataProtectionScope.LocalMachine);
                // A failed write is only logged, and the caller is not told that the save did not
                // happen.
                if (!PrineZoDataFolder.TryWriteBytes(FileName, sealedBytes))
                {
                    SimpleFileLogger.LogWarning("The AI settings could not be saved.", null);
                }
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The AI settings could not be saved.", ex);
            }
        }
    }
}
