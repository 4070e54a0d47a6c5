// A plain stand-in of the PiperSharp package (not served by any registry). The Piper speech program and
// the Hugging Face voice list are not available here: the voice list is empty, no voice is found, and
// speaking fails as it does when the program cannot run. Only the members this program calls are here.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using PiperSharp.Models;

namespace PiperSharp.Models
{
    public enum AudioOutputType
    {
        Wav,
        Mp3,
        Raw
    }

    /// <summary>A voice, as described by its .onnx.json file.</summary>
    public class VoiceModel
    {
        [JsonPropertyName("key")]
        public string Key { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("quality")]
        public string Quality { get; set; }

        [JsonPropertyName("num_speakers")]
        public int NumSpeakers { get; set; }

        [JsonPropertyName("files")]
        public Dictionary<string, object> Files { get; set; }

        [JsonIgnore]
        public string ModelLocation { get; set; }
    }

    public class PiperConfiguration
    {
        public string ExecutableLocation { get; set; }

        public string WorkingDirectory { get; set; }

        public VoiceModel Model { get; set; }
    }
}

namespace PiperSharp
{
    public class PiperProvider
    {
        public PiperProvider(PiperConfiguration configuration)
        {
            Configuration = configuration;
        }

        public PiperConfiguration Configuration { get; set; }

        /// <summary>Fails: the Piper program does not run on this machine.</summary>
        public Task<byte[]> InferAsync(string text, AudioOutputType outputType = AudioOutputType.Wav, CancellationToken token = default)
        {
            var failed = new TaskCompletionSource<byte[]>();
            failed.SetException(new InvalidOperationException("The Piper speech program (" + (Configuration?.ExecutableLocation ?? "piper") + ") cannot run on this machine."));
            return failed.Task;
        }
    }

    public static class PiperDownloader
    {
        /// <summary>No voice list: Hugging Face is not reachable from here.</summary>
        public static Task<Dictionary<string, VoiceModel>> GetHuggingFaceModelList() =>
            Task.FromResult(new Dictionary<string, VoiceModel>());

        public static Task<VoiceModel> GetModelByKey(string key) => Task.FromResult<VoiceModel>(null);

        public static Task<VoiceModel> DownloadModel(VoiceModel model, string folder)
        {
            var failed = new TaskCompletionSource<VoiceModel>();
            failed.SetException(new InvalidOperationException("Voices cannot be downloaded from Hugging Face on this machine."));
            return failed.Task;
        }
    }
}
