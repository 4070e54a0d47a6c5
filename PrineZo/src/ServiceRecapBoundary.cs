/*
 * Holds the recap language mapping, recap settings with their defaults, and the per-service recap
 * record. The language helpers trim, lowercase and turn underscores into hyphens before comparing,
 * so "PT_br" and "pt-BR" are treated alike. The settings derive their sermon-only and captions
 * flags from stored strings rather than keeping separate fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// Pure recap language decisions. Plain strings and values only.
/// </summary>
public static class ServiceRecapLanguage
{
    public static bool MuxCaptionsAvailable(string language)
    {
        return MuxLanguageCode(language).Length > 0;
    }

    public static string MuxLanguageCode(string language)
    {
        // Only a short list of languages has a caption code. Anything else, including Korean,
        // gives an empty code, which MuxCaptionsAvailable reads as unavailable. Example: "PT_BR"
        // becomes "pt-br" and maps to "pt".
        string value = (language ?? string.Empty).Trim().Replace('_', '-').ToLowerInvariant();
        if (value == "pt-br" || value == "pt") return "pt";
        return value == "en" || value == "es" || value == "it" || value == "de" || value == "fr" ? value : string.Empty;
    }

    public static string Normalize(string language)
    {
        string value = (language ?? string.Empty).Trim().Replace('_', '-').ToLowerInvariant();
        // Recap languages differ from caption languages: only Spanish, Korean and Portuguese keep
        // their own code, so "it", "de", "fr" and unknown values all fall back to "en".
        if (value == "pt" || value == "pt-br") return "pt-BR";
        return value == "es" || value == "ko" ? value : "en";
    }

    public static string PromptName(string language)
    {
        switch (Normalize(language))
        {
            case "es": return "Spanish";
            case "pt-BR": return "Portuguese (Brazil)";
            case "ko": return "Korean";
            default: return "English";
        }
    }
}

/// <summary>
/// Recap settings with their defaults.
/// </summary>
public sealed class ServiceRecapSettings
{
    public bool AutoDraft { get; set; } = true;
    public bool AutoPublish { get; set; }
    public bool PrefillSermonNotes { get; set; } = true;
    public bool CaptionsOnVideo { get; set; }
    public string WhatToTranscribe { get; set; } = "sermon";
    /// <summary>
    /// Any value other than "whole" in any letter case, including null or empty, counts as
    /// sermon-only.
    /// </summary>
    public bool SermonOnly => !string.Equals(WhatToTranscribe, "whole", StringComparison.OrdinalIgnoreCase);
    public string TranscriptionSource { get; set; } = "mux";
    public string RecapLanguage { get; set; } = "en";
    public bool AlsoIncludeEnglish { get; set; }
    /// <summary>
    /// Computed from RecapLanguage on each read, so it follows later edits to the language.
    /// </summary>
    public bool CaptionsAvailable => ServiceRecapLanguage.MuxCaptionsAvailable(RecapLanguage);
    public string BackupTranscription { get; set; } = "off";
    public string BackupApiKey { get; set; } = string.Empty;

    public static ServiceRecapSettings CreateDefault() => new ServiceRecapSettings();
}

/// <summary>One service's recap.</summary>
public sealed class ServiceRecapRecord
{
    public string ServiceId { get; set; } = string.Empty;
    public string ServiceDate { get; set; } = string.Empty;
    public string Status { get; set; } = "waiting";
    public bool ShowCaptions { get; set; }
    public int SermonStartSeconds { get; set; } = -1;
    public int SermonStopSeconds { get; set; } = -1;
    public string PlaybackId { get; set; } = string.Empty;
    public string Transcript { get; set; } = string.Empty;
    public string CaptionsVtt { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public List<string> Points { get; set; } = new List<string>();
    public List<string> Scripture { get; set; } = new List<string>();
    public List<string> Questions { get; set; } = new List<string>();
    public string EnglishTitle { get; set; } = string.Empty;
    public List<string> EnglishPoints { get; set; } = new List<string>();
    public List<string> EnglishScripture { get; set; } = new List<string>();
    public List<string> EnglishQuestions { get; set; } = new List<string>();
    public string NotesText { get; set; } = string.Empty;
    public string AnnouncementsPdf { get; set; } = string.Empty;
    public string WaitingReason { get; set; } = string.Empty;
}
