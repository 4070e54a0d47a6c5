/*
 * Loads the embedded JSON that pins the voice program download: the zip's URL and SHA-256, the
 * voice base URL and key, and the name and hash of each voice file. LoadEmbedded reads the
 * manifest resource, and FromJson deserialises it with case-insensitive property names. FromJson
 * rejects the pin unless every required value is present and every hash passes
 * UpdateHash.IsHexSha256, so callers can use the fields without checking them again.
 */
#nullable enable
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrineZo;

/// <summary>Exact voice-program files and hashes compiled into the app.</summary>
public sealed class VoiceProgramPin
{
    public const string ResourceName = "PrineZo.piper-pin.json";

    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true
    };

    /// <summary>
    /// Throws InvalidDataException when the resource is absent; otherwise the whole stream is read
    /// as text and parsed.
    /// </summary>
    public static VoiceProgramPin LoadEmbedded()
    {
        Assembly assembly = typeof(VoiceProgramPin).Assembly;
        using Stream? stream = assembly.GetManifestResourceStream(ResourceName);
        if (stream == null)
        {
            throw new InvalidDataException("The voice program pin was not compiled into LorleVel™.");
        }
        using StreamReader reader = new StreamReader(stream);
        return FromJson(reader.ReadToEnd());
    }

    public static VoiceProgramPin FromJson(string json)
    {
        // Blank text short-circuits to null, so it fails the same check as JSON that deserialises
        // to null.
        VoiceProgramPin? pin = string.IsNullOrWhiteSpace(json) ? null : JsonSerializer.Deserialize<VoiceProgramPin>(json, JsonOptions);
        // Any single failed condition gives the same error message, so the message does not say
        // which field was wrong.
        if (pin == null
            || !UpdateHash.IsHexSha256(pin.PiperZipSha256)
            || string.IsNullOrWhiteSpace(pin.PiperZipUrl)
            || string.IsNullOrWhiteSpace(pin.VoiceKey)
            || string.IsNullOrWhiteSpace(pin.VoiceBaseUrl)
            || pin.VoiceFiles == null
            || pin.VoiceFiles.Count == 0)
        {
            throw new InvalidDataException("piper-pin.json does not contain a SHA-256 for the voice program.");
        }
        // Each voice file needs a non-blank name and a hash-shaped SHA-256, and one bad entry
        // rejects the whole pin.
        foreach (VoiceProgramPinFile file in pin.VoiceFiles)
        {
            if (file == null || string.IsNullOrWhiteSpace(file.Name) || !UpdateHash.IsHexSha256(file.Sha256))
            {
                throw new InvalidDataException("piper-pin.json does not contain a SHA-256 for a voice file.");
            }
        }
        return pin;
    }

    /// <summary>
    /// PiperVersion is read from the JSON but FromJson does not check it.
    /// </summary>
    [JsonPropertyName("piperVersion")]
    public string PiperVersion { get; set; } = string.Empty;

    [JsonPropertyName("piperZipUrl")]
    public string PiperZipUrl { get; set; } = string.Empty;

    [JsonPropertyName("piperZipSha256")]
    public string PiperZipSha256 { get; set; } = string.Empty;

    [JsonPropertyName("voiceKey")]
    public string VoiceKey { get; set; } = string.Empty;

    [JsonPropertyName("voiceBaseUrl")]
    public string VoiceBaseUrl { get; set; } = string.Empty;

    [JsonPropertyName("voiceFiles")]
    public List<VoiceProgramPinFile> VoiceFiles { get; set; } = new List<VoiceProgramPinFile>();
}

public sealed class VoiceProgramPinFile
{
    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;

    [JsonPropertyName("sha256")]
    public string Sha256 { get; set; } = string.Empty;
}
