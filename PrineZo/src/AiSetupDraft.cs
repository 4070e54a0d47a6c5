/*
 * Holds an editable copy of the AI settings: the chosen provider, the feature switches, tone
 * notes, the voice engines, and a key and model for each provider. Load fills it from
 * XaiApiKeyStore, reading each provider listed in AiProviderCatalog.All. Save writes everything
 * back in one SaveBundle call and then raises the voice-engine change event. Edits stay in memory
 * until Save runs.
 */
using System;
using System.Collections.Generic;
namespace PrineZo;

public sealed class AiSetupDraft
{
    /// <summary>
    /// Provider ids are matched ignoring case, so "XAI" and "xai" share one entry.
    /// </summary>
    private readonly Dictionary<string, string> _keys =
        new(StringComparer.OrdinalIgnoreCase);

    private readonly Dictionary<string, string> _models =
        new(StringComparer.OrdinalIgnoreCase);

    public string ProviderId { get; set; } = "xai";
    public bool UseHelp { get; set; } = true;
    public bool UseImages { get; set; } = true;
    public bool UseWriting { get; set; } = true;
    public string ToneNotes { get; set; } = string.Empty;

    /// <summary>
    /// An unknown or null id gives an empty string rather than throwing.
    /// </summary>
    public string Key(string providerId) =>
        _keys.TryGetValue(providerId ?? string.Empty, out var k) ? k : string.Empty;

    public string Model(string providerId) =>
        _models.TryGetValue(providerId ?? string.Empty, out var m) ? m : string.Empty;

    public void Set(string providerId, string key, string model)
    {
        // Blank ids are ignored, so nothing is stored under an empty name.
        if (string.IsNullOrWhiteSpace(providerId)) return;
        _keys[providerId] = (key ?? string.Empty).Trim();
        _models[providerId] = (model ?? string.Empty).Trim();
    }

    /// <summary>
    /// Keeps the model already stored for this provider; an unknown provider gets an empty model.
    /// </summary>
    public void SetKey(string providerId, string key) =>
        Set(providerId, key, Model(providerId));

    public string DictationEngine { get; set; } = "windows";
    public string AnnouncementEngine { get; set; } = "windows";

    public static AiSetupDraft Load()
    {
        var d = new AiSetupDraft
        {
            ProviderId = XaiApiKeyStore.ReadProvider(),
            UseHelp = XaiApiKeyStore.ReadUseHelp(),
            UseImages = XaiApiKeyStore.ReadUseImages(),
            UseWriting = XaiApiKeyStore.ReadUseWriting(),
            ToneNotes = XaiApiKeyStore.ReadToneNotes(),
            DictationEngine = XaiApiKeyStore.ReadDictationEngine(),
            AnnouncementEngine = XaiApiKeyStore.ReadAnnouncementChoice()
        };
        // Each catalog provider gets an entry through Set, which trims the stored key and model.
        foreach (var p in AiProviderCatalog.All)
            d.Set(p.Id,
                XaiApiKeyStore.ReadProviderKey(p.Id),
                XaiApiKeyStore.ReadProviderModel(p.Id));
        return d;
    }

    public void Save()
    {
        XaiApiKeyStore.SaveBundle(ProviderId, _keys, _models, UseHelp, UseImages,
            DictationEngine, AnnouncementEngine, UseWriting, ToneNotes);
        // Raised after SaveBundle so that listeners see the engine choices that were just saved.
        VoiceEngineChoice.RaiseChanged(VoiceEngineKind.Both);
    }
}
