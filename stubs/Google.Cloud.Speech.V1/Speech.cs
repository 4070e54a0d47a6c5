// A plain stand-in of the Google.Cloud.Speech.V1 package (not served by any registry). The speech
// server is not reachable from here and no Google credentials exist: making a client fails as the
// package does without credentials. Only the members this program calls are here.
using System;
using System.Collections.Generic;
using System.IO;

namespace Google.Cloud.Speech.V1
{
    public sealed class RecognitionConfig
    {
        public static class Types
        {
            public enum AudioEncoding
            {
                EncodingUnspecified = 0,
                Linear16 = 1,
                Flac = 2
            }
        }

        public Types.AudioEncoding Encoding { get; set; }
        public int SampleRateHertz { get; set; }
        public string LanguageCode { get; set; } = string.Empty;
    }

    public sealed class RecognitionAudio
    {
        private RecognitionAudio()
        {
        }

        public byte[] Content { get; private set; } = Array.Empty<byte>();

        public static RecognitionAudio FromFile(string path) => new RecognitionAudio { Content = File.ReadAllBytes(path) };
    }

    public sealed class SpeechRecognitionAlternative
    {
        public string Transcript { get; set; } = string.Empty;
    }

    public sealed class SpeechRecognitionResult
    {
        public IList<SpeechRecognitionAlternative> Alternatives { get; } = new List<SpeechRecognitionAlternative>();
    }

    public sealed class RecognizeResponse
    {
        public IList<SpeechRecognitionResult> Results { get; } = new List<SpeechRecognitionResult>();
    }

    public abstract class SpeechClient
    {
        /// <summary>Fails: there are no Google application credentials on this machine.</summary>
        public static SpeechClient Create() =>
            throw new InvalidOperationException("The Application Default Credentials are not available; the Google speech service cannot be reached.");

        public abstract RecognizeResponse Recognize(RecognitionConfig config, RecognitionAudio audio);
    }
}
