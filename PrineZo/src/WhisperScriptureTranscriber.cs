using System.Runtime.Versioning;
using Whisper.net;
using Whisper.net.Ggml;

namespace PrineZo;

/// <summary>
/// The ONLY place Whisper.net is used. It turns the finished mono sample buffer into text
/// through the local whisper.cpp runtime - no service, no account, no key, and the audio is
/// local memory only, neither saved nor sent anywhere.
///
/// Whisper.net's API is isolated in this one file so the library can be changed later without
/// touching the caller.
///
/// The base model is downloaded once into the working folder rather than shipped with the
/// program, and stays there for every later run.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class WhisperScriptureTranscriber : IScriptureTranscriber
{
    /// <summary>Guards creation of the shared factory, so only one is ever built.</summary>
    private readonly object _gate = new();

    private readonly string _folder;
    private WhisperFactory? _factory;

    public WhisperScriptureTranscriber()
        : this(Path.Combine(LocalDatabaseSettings.DataDirectory, "whisper"))
    {
    }

    public WhisperScriptureTranscriber(string folder) => _folder = folder;

    /// <summary>Where the model lives once downloaded.</summary>
    public string ModelPath => Path.Combine(_folder, "ggml-base.bin");

    /// <summary>True once the model exists and is a plausible size, i.e. no download needed.</summary>
    public bool ModelReady =>
        File.Exists(ModelPath) && new FileInfo(ModelPath).Length > 1_000_000;

    public async Task<string> TranscribeAsync(float[] samples, CancellationToken cancellationToken)
    {
        // An empty or null buffer returns empty text without loading the model or starting a
        // download.
        if (samples is null || samples.Length == 0)
            return string.Empty;

        WhisperFactory factory = await FactoryAsync(cancellationToken).ConfigureAwait(false);

        using WhisperProcessor processor = factory.CreateBuilder()
            .WithLanguage("en")
            .Build();

        System.Text.StringBuilder transcript = new();
        await foreach (SegmentData segment in processor.ProcessAsync(samples, cancellationToken)
                           .ConfigureAwait(false))
            transcript.Append(segment.Text);

        // Segment texts are joined as they come and only the outer whitespace is trimmed.
        return transcript.ToString().Trim();
    }

    /// <summary>Download the model if it is not already here, returning its path.</summary>
    public async Task<string> EnsureModelAsync(CancellationToken cancellationToken)
    {
        if (ModelReady)
            return ModelPath;

        Directory.CreateDirectory(_folder);

        using Stream model = await WhisperGgmlDownloader.Default.GetGgmlModelAsync(
            GgmlType.Base, QuantizationType.NoQuantization, cancellationToken).ConfigureAwait(false);

        // Write beside the target and rename, so a dropped connection never leaves a half-written
        // file that looks like a finished model on the next check.
        string temporary = ModelPath + ".part";
        using (FileStream file = File.Create(temporary))
            await model.CopyToAsync(file, cancellationToken).ConfigureAwait(false);

        // The old file is deleted first because File.Move without overwrite throws when the target
        // exists.
        if (File.Exists(ModelPath))
            File.Delete(ModelPath);
        File.Move(temporary, ModelPath);

        return ModelPath;
    }

    private async Task<WhisperFactory> FactoryAsync(CancellationToken cancellationToken)
    {
        if (_factory is not null)
            return _factory;

        await EnsureModelAsync(cancellationToken).ConfigureAwait(false);

        // Two callers can both get past the null check and download. The lock makes sure only one
        // factory is ever kept.
        lock (_gate)
            return _factory ??= WhisperFactory.FromPath(ModelPath);
    }
}
