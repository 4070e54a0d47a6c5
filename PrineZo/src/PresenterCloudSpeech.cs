/*
 * Turns buffered mono 16-bit PCM into plain text through one of four cloud speech services. A
 * caller wraps the PCM with WavFromPcm and passes it, with a service name and key, to
 * TranscribeAsync. TranscribeAsync normalises the name and dispatches to one private method per
 * service. Each of these returns the same (Ok, Text, Error) triple, where Error is a message key.
 * All requests share one static HttpClient. Cancellation that the caller requested propagates, and
 * every other exception ends as a logged failure.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace PrineZo;

// Turns what the lyric listener has heard into plain words, for auto-follow
// only, using whichever cloud the speaker chose and that API's own key. There
// is never a second attempt with another service's key.
public static class PresenterCloudSpeech
{
    /// <summary>
    /// These lowercase names are what Normalize returns and what the settings store as Service.
    /// </summary>
    public const string Deepgram = "deepgram";
    public const string OpenAi = "openai";
    public const string Xai = "xai";
    public const string Assembly = "assembly";

    /// <summary>
    /// The 40 second timeout applies to each SendAsync on its own. A timeout throws
    /// OperationCanceledException without the caller's token being set, so it lands in
    /// TranscribeAsync's general catch.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(40) };

    public static readonly string[] Services = new[] { Deepgram, OpenAi, Xai, Assembly };

    // The saved name, or Deepgram when it is not one of the four.
    public static string Normalize(string? saved)
    {
        // For example, " OpenAI " gives "openai", while null or "azure" gives Deepgram.
        string value = (saved ?? string.Empty).Trim();
        foreach (string service in Services)
        {
            if (string.Equals(value, service, StringComparison.OrdinalIgnoreCase))
            {
                return service;
            }
        }
        return Deepgram;
    }

    /// <summary>
    /// Going through Normalize means an unknown name is shown as Deepgram, the same service
    /// TranscribeAsync would call.
    /// </summary>
    public static string DisplayName(string service)
    {
        return Normalize(service) switch
        {
            OpenAi => "OpenAI",
            Xai => "xAI",
            Assembly => "AssemblyAI",
            _ => "Deepgram"
        };
    }

    // A WAV file around mono 16-bit PCM.
    public static byte[] WavFromPcm(byte[]? pcm, int sampleRate = 16000)
    {
        // A null pcm yields a 44-byte WAV that holds only the header and has a data length of 0.
        byte[] data = pcm ?? Array.Empty<byte>();
        // Rates below 8000 are replaced by 16000, and higher rates pass unchanged; so 8000 stays,
        // while 4000 becomes 16000.
        int rate = sampleRate < 8000 ? 16000 : sampleRate;
        int channels = 1;
        int bits = 16;
        // At 16000 Hz mono 16-bit this gives 32000 bytes a second, the same rate
        // FollowAudioWindow.Bytes assumes.
        int byteRate = rate * channels * (bits / 8);
        int blockAlign = channels * (bits / 8);
        int dataLength = data.Length;
        // The RIFF size counts everything after its own first 8 bytes. For example, 32000 PCM
        // bytes give 32036 here and a 32044-byte array.
        int riffLength = 36 + dataLength;
        var wav = new byte[44 + dataLength];
        Encoding.ASCII.GetBytes("RIFF").CopyTo(wav, 0);
        // BitConverter writes in the machine's byte order; WAV fields are little-endian.
        BitConverter.GetBytes(riffLength).CopyTo(wav, 4);
        Encoding.ASCII.GetBytes("WAVE").CopyTo(wav, 8);
        Encoding.ASCII.GetBytes("fmt ").CopyTo(wav, 12);
        // A fmt chunk length of 16 and a format tag of 1 mark uncompressed PCM.
        BitConverter.GetBytes(16).CopyTo(wav, 16);
        BitConverter.GetBytes((short)1).CopyTo(wav, 20);
        BitConverter.GetBytes((short)channels).CopyTo(wav, 22);
        BitConverter.GetBytes(rate).CopyTo(wav, 24);
        BitConverter.GetBytes(byteRate).CopyTo(wav, 28);
        // With one channel of 16 bits, each sample frame takes 2 bytes.
        BitConverter.GetBytes((short)blockAlign).CopyTo(wav, 32);
        BitConverter.GetBytes((short)bits).CopyTo(wav, 34);
        Encoding.ASCII.GetBytes("data").CopyTo(wav, 36);
        BitConverter.GetBytes(dataLength).CopyTo(wav, 40);
        if (dataLength > 0)
        {
            Buffer.BlockCopy(data, 0, wav, 44, dataLength);
        }
        return wav;
    }

    public static async Task<(bool Ok, string Text, string? Error)> TranscribeAsync(string? service, string? apiKey, byte[]? wav, CancellationToken cancellationToken)
    {
        // This check happens before any network call. A header-only WAV of exactly 44 bytes passes
        // it, while anything shorter fails with the need-key message.
        if (string.IsNullOrWhiteSpace(apiKey) || wav is null || wav.Length < 44)
        {
            return (false, string.Empty, "Presenter_AutoFollowNeedKey");
        }
        try
        {
            // The key is trimmed once per branch, and an unrecognised service name is routed to
            // Deepgram.
            return Normalize(service) switch
            {
                OpenAi => await OpenAiAsync((apiKey ?? string.Empty).Trim(), wav, cancellationToken).ConfigureAwait(false),
                Xai => await XaiAsync((apiKey ?? string.Empty).Trim(), wav).ConfigureAwait(false),
                Assembly => await AssemblyAsync((apiKey ?? string.Empty).Trim(), wav, cancellationToken).ConfigureAwait(false),
                _ => await DeepgramAsync((apiKey ?? string.Empty).Trim(), wav, cancellationToken).ConfigureAwait(false)
            };
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Only a cancellation the caller asked for is rethrown; HttpClient timeouts and all
            // other errors are logged below.
            throw;
        }
        catch (Exception error)
        {
            SimpleFileLogger.LogWarning("Auto-follow speech did not answer. " + error.Message);
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
    }

    // xAI goes through the shared speech client.
    private static async Task<(bool Ok, string Text, string? Error)> XaiAsync(string apiKey, byte[] wav)
    {
        // This call takes no cancellation token. A null answer becomes a failure.
        string? text = await XaiSpeechClient.TranscribeAsync(apiKey, wav).ConfigureAwait(false);
        // On success Error is an empty string, as it is in the other services.
        return text is null ? (false, string.Empty, "Presenter_AutoFollowCloudFailed") : (true, text.Trim(), string.Empty);
    }

    private static async Task<(bool Ok, string Text, string? Error)> OpenAiAsync(string apiKey, byte[] wav, CancellationToken cancellationToken)
    {
        // Disposing the form also disposes the WAV part added to it.
        using var form = new MultipartFormDataContent();
        var part = new ByteArrayContent(wav);
        part.Headers.ContentType = new MediaTypeHeaderValue("audio/wav");
        form.Add(part, "file", "follow.wav");
        form.Add(new StringContent("whisper-1"), "model");
        using var request = new HttpRequestMessage(HttpMethod.Post, "https://api.openai.com/v1/audio/transcriptions");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        request.Content = form;
        using HttpResponseMessage response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // The body is read before the status is checked, and a failure logs only the numeric
        // status code.
        string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            SimpleFileLogger.LogWarning("Auto-follow OpenAI HTTP " + ((int)response.StatusCode).ToString());
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        // Success depends on a top-level string "text" field; without one the result is a failure.
        return TextField(body, "text");
    }

    private static async Task<(bool Ok, string Text, string? Error)> DeepgramAsync(string apiKey, byte[] wav, CancellationToken cancellationToken)
    {
        // The query turns off punctuation and smart formatting, so only plain words come back.
        using var request = new HttpRequestMessage(HttpMethod.Post, "https://api.deepgram.com/v1/listen?model=nova-2&punctuate=false&smart_format=false");
        request.Headers.TryAddWithoutValidation("Authorization", "Token " + apiKey);
        request.Content = new ByteArrayContent(wav);
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("audio/wav");
        using HttpResponseMessage response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            SimpleFileLogger.LogWarning("Auto-follow Deepgram HTTP " + ((int)response.StatusCode).ToString());
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        try
        {
            using var doc = JsonDocument.Parse(body);
            // A missing property throws KeyNotFoundException and a wrong value kind throws
            // InvalidOperationException; both become a failure here.
            JsonElement alternatives = doc.RootElement.GetProperty("results").GetProperty("channels")[0].GetProperty("alternatives");
            // An empty alternatives array counts as success with empty text, which
            // FollowChunk.Apply treats as still listening.
            string text = alternatives.GetArrayLength() == 0 ? string.Empty : alternatives[0].GetProperty("transcript").GetString() ?? string.Empty;
            return (true, text.Trim(), string.Empty);
        }
        catch (Exception error) when (error is JsonException || error is KeyNotFoundException || error is InvalidOperationException)
        {
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
    }

    // AssemblyAI hands the audio over to its own store first and then asks for a
    // transcript of it, waiting while the work is done. Each request has the
    // client's 40 second limit.
    private static async Task<(bool Ok, string Text, string? Error)> AssemblyAsync(string apiKey, byte[] wav, CancellationToken cancellationToken)
    {
        // The raw WAV bytes are posted with no content type. AssemblyAI's Authorization header is
        // the bare key, with no scheme.
        using var upload = new HttpRequestMessage(HttpMethod.Post, "https://api.assemblyai.com/v2/upload");
        upload.Headers.TryAddWithoutValidation("Authorization", apiKey);
        upload.Content = new ByteArrayContent(wav);
        using HttpResponseMessage uploaded = await Http.SendAsync(upload, cancellationToken).ConfigureAwait(false);
        string uploadedBody = await uploaded.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        if (!uploaded.IsSuccessStatusCode)
        {
            SimpleFileLogger.LogWarning("Auto-follow AssemblyAI upload HTTP " + ((int)uploaded.StatusCode).ToString());
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        (bool gotUrl, string audioUrl, _) = TextField(uploadedBody, "upload_url");
        if (!gotUrl)
        {
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        using var start = new HttpRequestMessage(HttpMethod.Post, "https://api.assemblyai.com/v2/transcript");
        start.Headers.TryAddWithoutValidation("Authorization", apiKey);
        // Serialising the URL escapes it as a proper JSON string inside the hand-built body.
        start.Content = new StringContent("{\"audio_url\":" + JsonSerializer.Serialize(audioUrl) + "}", Encoding.UTF8, "application/json");
        using HttpResponseMessage started = await Http.SendAsync(start, cancellationToken).ConfigureAwait(false);
        string startedBody = await started.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        if (!started.IsSuccessStatusCode)
        {
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        (bool gotId, string id, _) = TextField(startedBody, "id");
        if (!gotId)
        {
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        // Six looks, two seconds apart.
        for (int poll = 0; poll < 6; poll++)
        {
            // The delay observes the caller's token, and its cancellation is rethrown by
            // TranscribeAsync. If all six polls run, about 12 seconds of waiting come on top of
            // the request times.
            await Task.Delay(TimeSpan.FromSeconds(2), cancellationToken).ConfigureAwait(false);
            using var look = new HttpRequestMessage(HttpMethod.Get, "https://api.assemblyai.com/v2/transcript/" + Uri.EscapeDataString(id));
            look.Headers.TryAddWithoutValidation("Authorization", apiKey);
            using HttpResponseMessage status = await Http.SendAsync(look, cancellationToken).ConfigureAwait(false);
            string statusBody = await status.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (!status.IsSuccessStatusCode)
            {
                return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
            }
            (bool gotStatus, string statusCode, _) = TextField(statusBody, "status");
            // Any other status, or none at all, keeps the loop polling.
            if (gotStatus && statusCode.Equals("completed", StringComparison.OrdinalIgnoreCase))
            {
                // A completed transcript whose text is not a string still becomes a failure.
                return TextField(statusBody, "text");
            }
            if (gotStatus && statusCode.Equals("error", StringComparison.OrdinalIgnoreCase))
            {
                return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
            }
        }
        // Reached when six polls pass without a completed or error status.
        return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
    }

    /// <summary>
    /// Reads one top-level string property and trims it. A root that is not an object makes
    /// TryGetProperty throw InvalidOperationException, which is not caught here but in
    /// TranscribeAsync's general catch.
    /// </summary>
    private static (bool Ok, string Text, string? Error) TextField(string json, string name)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String)
            {
                return (true, (value.GetString() ?? string.Empty).Trim(), string.Empty);
            }
        }
        catch (JsonException)
        {
            // A body that is not valid JSON becomes a failure rather than an exception.
            return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
        }
        return (false, string.Empty, "Presenter_AutoFollowCloudFailed");
    }
}
