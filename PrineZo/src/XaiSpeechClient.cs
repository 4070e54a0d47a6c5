/*
 * Sends the saved key as a bearer token to xAI's speech service in two ways. Text goes out as a
 * small JSON body and MP3 bytes come back. A WAV recording goes out as a multipart form, and its
 * JSON reply carries the heard words in a "text" field. Both calls share one HttpClient with a
 * 60-second timeout, and Problem turns non-success statuses into messages. SpeakAsync and
 * TranscribeAsync wrap the detailed methods and drop the reason.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace PrineZo;

/// <summary>
/// xAI's voice endpoints: text to speech (<c>/v1/tts</c>, MP3 back) and speech to text
/// (<c>/v1/stt</c>, a WAV file in, JSON text back). The church's own key is used; xAI bills it.
/// </summary>
public static class XaiSpeechClient
{
    public const string SpeechUrl = "https://api.x.ai/v1/tts";
    public const string TranscribeUrl = "https://api.x.ai/v1/stt";
    public const string Voice = "eve";

    /// <summary>
    /// Shared by both calls; its 60-second timeout is the only limit on a transcription, which
    /// passes no cancellation token.
    /// </summary>
    private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

    /// <summary>The spoken MP3, or null when xAI did not give one.</summary>
    public static async Task<byte[]> SpeakAsync(string apiKey, string text)
    {
        // No token is passed, so only the client timeout can end this request early.
        var spoken = await SpeakDetailedAsync(apiKey, text, CancellationToken.None).ConfigureAwait(false);
        return spoken.Bytes;
    }

    /// <summary>The spoken MP3 with the reason kept when there is none; cancel stops the request.</summary>
    public static async Task<SpokenAudio> SpeakDetailedAsync(string apiKey, string text, CancellationToken cancel)
    {
        // A blank or whitespace key fails before any request is built, so nothing is sent without
        // a key.
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            return SpokenAudio.Failed("No xAI key is saved, so xAI cannot speak this announcement.");
        }

        // A null text is sent as an empty string; the voice and language are the same for every
        // request.
        var body = JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["text"] = text ?? string.Empty,
            ["voice_id"] = Voice,
            ["language"] = "en"
        });

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, SpeechUrl);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            using var response = await Http.SendAsync(request, cancel).ConfigureAwait(false);
            // The body is read before the status check, so an error reply is downloaded too,
            // though only its status code is used.
            var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return SpokenAudio.Failed(Problem((int)response.StatusCode));
            }

            // A success status with an empty body still counts as a failure, so a zero-length MP3
            // is never returned as Ready.
            return bytes.Length == 0
                ? SpokenAudio.Failed("xAI did not return audio.")
                : SpokenAudio.Ready(bytes);
        }
        catch (OperationCanceledException) when (cancel.IsCancellationRequested)
        {
            // Only a cancel from the caller's token lands here. The client's 60-second timeout
            // also throws TaskCanceledException, but with the token not cancelled, so it falls to
            // the next handler and reports that xAI did not answer.
            return SpokenAudio.Stopped();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            SimpleFileLogger.LogWarning("xAI speech did not answer. " + ex.Message);
            return SpokenAudio.Failed("xAI did not answer. Check the internet connection.");
        }
    }

    /// <summary>The words heard in the WAV, or null when xAI did not answer.</summary>
    public static async Task<string> TranscribeAsync(string apiKey, byte[] wav)
    {
        var (ok, heard, _) = await TranscribeReportedAsync(apiKey, wav).ConfigureAwait(false);
        // An answer with no words is ok and comes back as an empty string; only a failure gives
        // null.
        return ok ? heard : null;
    }

    /// <summary>The words heard, or false with what went wrong in words the pastor can act on.</summary>
    public static async Task<(bool Ok, string Heard, string Problem)> TranscribeReportedAsync(string apiKey, byte[] wav)
    {
        if (string.IsNullOrWhiteSpace(apiKey))
        {
            return (false, string.Empty, Strings.Get("Presenter_AutoFollowCloudFailed"));
        }

        try
        {
            using var form = new MultipartFormDataContent();
            var part = new ByteArrayContent(wav ?? Array.Empty<byte>());
            part.Headers.ContentType = new MediaTypeHeaderValue("audio/wav");
            form.Add(part, "file", "speech.wav");
            using var request = new HttpRequestMessage(HttpMethod.Post, TranscribeUrl) { Content = form };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            using var response = await Http.SendAsync(request).ConfigureAwait(false);
            var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                SimpleFileLogger.LogWarning("xAI transcription failed: HTTP " + (int)response.StatusCode);
                return (false, string.Empty, Problem((int)response.StatusCode));
            }

            using var doc = JsonDocument.Parse(json);
            // A reply without a string "text" property still counts as success with nothing heard;
            // unparsable JSON throws JsonException and is caught below.
            var heard = doc.RootElement.TryGetProperty("text", out var text) && text.ValueKind == JsonValueKind.String
                ? text.GetString() ?? string.Empty
                : string.Empty;
            return (true, heard.Trim(), string.Empty);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            SimpleFileLogger.LogWarning("xAI transcription did not answer. " + ex.Message);
            return (false, string.Empty, Strings.Get("Presenter_AutoFollowCloudFailed"));
        }
    }

    /// <summary>
    /// Maps a status to a message: 401 or 403 points at the key, 429 at load or credit, and
    /// anything else, for example 500, ends with "(HTTP 500)".
    /// </summary>
    private static string Problem(int status) => status switch
    {
        401 or 403 => "xAI did not accept the saved key. Check the key on AI Features.",
        429 => "xAI is busy or the account is out of credit. Try again shortly.",
        _ => "xAI could not do this right now (HTTP " + status + ")."
    };
}
