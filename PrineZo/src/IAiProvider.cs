using System.Drawing;

namespace PrineZo;

/// <summary>
/// One interface every AI back end satisfies. Provider-agnostic code calls
/// these members and gates itself on <see cref="Supports"/>.
///
/// <para>Optional capabilities return null/unsupported in a provider that
/// cannot do them.</para>
/// </summary>
public interface IAiProvider
{
    /// <summary>Stable settings key, eg "openai".</summary>
    string Id { get; }

    /// <summary>Shown in the provider picker.</summary>
    string DisplayName { get; }

    /// <summary>
    /// Flags of what this back end can do; Supports is what callers test.
    /// </summary>
    AiCapability Capabilities { get; }

    /// <summary>
    /// Plain words said the first time a user picks an AI that cannot do
    /// everything. Null when the provider has no gap.
    /// </summary>
    string GapNote { get; }

    /// <summary>Model used before the user picks one.</summary>
    string DefaultTextModel { get; }

    /// <summary>Word shown beside the key box.</summary>
    string KeyLabel { get; }

    /// <summary>What this provider's hosted art model is called. Null for a
    /// vendor that cannot make art.</summary>
    string ImageModelName { get; }

    /// <summary>
    /// Check before calling an optional member; their defaults return null or empty rather than
    /// throwing.
    /// </summary>
    bool Supports(AiCapability capability);

    /// <summary>One tiny call to confirm the key is real.</summary>
    System.Threading.Tasks.Task<AskLorleVelResult> TestKeyAsync(string apiKey, string modelId);

    /// <summary>
    /// Earlier turns are passed on each call; the provider holds no conversation state.
    /// </summary>
    System.Threading.Tasks.Task<AskLorleVelResult> AnswerAsync(
        string apiKey,
        string modelId,
        string systemPrompt,
        System.Collections.Generic.IReadOnlyList<AskLorleVelTurn> earlier,
        string userMessage);

    /// <summary>Returns the model's answer verbatim, or null when this provider
    /// cannot read pictures or the call failed. Callers branch on
    /// <see cref="Supports"/> first.</summary>
    System.Threading.Tasks.Task<string> ReadImagesAsync(
        string apiKey,
        string modelId,
        string prompt,
        System.Collections.Generic.IReadOnlyList<byte[]> jpegImages);

    /// <summary>Renders <paramref name="prompt"/> and saves it to
    /// <paramref name="savePath"/>, or returns null when this provider cannot
    /// make pictures or the call fails.</summary>
    System.Threading.Tasks.Task<Image> GenerateImageAsync(string apiKey, string prompt, string savePath);

    /// <summary>Edits <paramref name="source"/> as <paramref name="editPrompt"/>
    /// asks and saves the result to <paramref name="savePath"/>.</summary>
    System.Threading.Tasks.Task<ImagineEditResult> EditImageAsync(
        string apiKey, Image source, string editPrompt, string savePath);

    /// <summary>
    /// Empty list means no aspect choice to offer.
    /// </summary>
    System.Collections.Generic.IReadOnlyList<AiImageOption> ImageAspectRatios { get; }

    System.Collections.Generic.IReadOnlyList<AiImageOption> ImageQualities { get; }

    /// <summary>
    /// False by default; a provider that implements EditImageAsync should report true here.
    /// </summary>
    bool SupportsImageEdit { get; }

    /// <summary>Generate with explicit settings. The default ignores the
    /// settings.</summary>
    System.Threading.Tasks.Task<Image> GenerateImageAsync(
        string apiKey, string prompt, string savePath,
        string aspectRatio, string quality);

    /// <summary>
    /// Speech to plain text.
    ///
    /// <para>Null when the call could not be made.</para>
    ///
    /// <para>Takes the audio already encoded as 16-bit PCM WAV.</para>
    /// </summary>
    System.Threading.Tasks.Task<string> TranscribeAsync(string apiKey, byte[] wav);

    /// <summary>Text to speech, returning raw 16 kHz signed 16-bit little-endian mono PCM.
    /// Null when this provider cannot speak or the call failed.</summary>
    System.Threading.Tasks.Task<byte[]> SpeakAsync(string apiKey, string text);
}
