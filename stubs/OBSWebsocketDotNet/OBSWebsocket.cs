// A plain stand-in of the OBSWebsocketDotNet package (not served by any registry). OBS is a host
// program that does not run here: a connect attempt ends in Disconnected (nothing answered), the
// client never reports itself connected, and every request fails as it would without a connection.
// Only the members this program calls are here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using OBSWebsocketDotNet.Communication;
using OBSWebsocketDotNet.Types;

namespace OBSWebsocketDotNet
{
    public interface IOBSWebsocket
    {
        bool IsConnected { get; }
        TimeSpan WSTimeout { get; set; }
        OutputStatus GetStreamStatus();
        StreamingService GetStreamServiceSettings();
        void SetStreamServiceSettings(StreamingService service);
    }

    public class OBSWebsocket : IOBSWebsocket
    {
        /// <summary>
        /// This stub never raises Connected, while the library raises it once a connection to OBS
        /// succeeds.
        /// </summary>
        public event EventHandler Connected;

        public event EventHandler<ObsDisconnectionInfo> Disconnected;

        /// <summary>
        /// This stub always returns false, while the library reports whether its websocket is
        /// connected.
        /// </summary>
        public bool IsConnected => false;

        public TimeSpan WSTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>Starts a connect that nothing answers: Disconnected follows on another thread.</summary>
        public void ConnectAsync(string url, string password)
        {
            // No socket is opened: each call queues one Disconnected event with UnknownReason on a
            // thread-pool thread, while the library tries a websocket connection to url and raises
            // Connected when it succeeds.
            Task.Run(() => Disconnected?.Invoke(this, new ObsDisconnectionInfo(ObsCloseCodes.UnknownReason, "OBS is not reachable at " + url + ".")));
        }

        /// <summary>
        /// This stub does nothing here, while the library closes its open connection.
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// Every request below throws this exception and sends nothing, while the library sends the
        /// request to OBS over its websocket.
        /// </summary>
        private static InvalidOperationException NotConnected() => new InvalidOperationException("The OBS websocket is not connected.");

        public JObject SendRequest(string requestType, JObject additionalFields = null) => throw NotConnected();

        public string GetCurrentProgramScene() => throw NotConnected();

        public void SetCurrentProgramScene(string sceneName) => throw NotConnected();

        public void CreateScene(string sceneName) => throw NotConnected();

        public int CreateInput(string sceneName, string inputName, string inputKind, JObject inputSettings, bool? sceneItemEnabled) => throw NotConnected();

        public int CreateSceneItem(string sceneName, string sourceName, bool sceneItemEnabled = true) => throw NotConnected();

        public void SetInputSettings(string inputName, JObject inputSettings, bool overlay = true) => throw NotConnected();

        public GetSceneListInfo GetSceneList() => throw NotConnected();

        public List<InputBasicInfo> GetInputList(string inputKind = null) => throw NotConnected();

        public List<SceneItemDetails> GetSceneItemList(string sceneName) => throw NotConnected();

        public ObsVideoSettings GetVideoSettings() => throw NotConnected();

        public void SetSceneItemTransform(string sceneName, int sceneItemId, JObject sceneItemTransform) => throw NotConnected();

        public OutputStatus GetStreamStatus() => throw NotConnected();

        public StreamingService GetStreamServiceSettings() => throw NotConnected();

        public void SetStreamServiceSettings(StreamingService service) => throw NotConnected();
    }
}

namespace OBSWebsocketDotNet.Communication
{
    public enum ObsCloseCodes
    {
        UnknownReason = 4000,
        AuthenticationFailed = 4009
    }

    public class ObsDisconnectionInfo
    {
        public ObsDisconnectionInfo(ObsCloseCodes code, string reason)
        {
            ObsCloseCode = code;
            DisconnectReason = reason;
        }

        public ObsCloseCodes ObsCloseCode { get; }

        public string DisconnectReason { get; }
    }
}

namespace OBSWebsocketDotNet.Types
{
    public enum OutputState
    {
        OBS_WEBSOCKET_OUTPUT_UNKNOWN,
        OBS_WEBSOCKET_OUTPUT_STARTING,
        OBS_WEBSOCKET_OUTPUT_STARTED,
        OBS_WEBSOCKET_OUTPUT_STOPPING,
        OBS_WEBSOCKET_OUTPUT_STOPPED,
        OBS_WEBSOCKET_OUTPUT_RECONNECTING,
        OBS_WEBSOCKET_OUTPUT_RECONNECTED,
        OBS_WEBSOCKET_OUTPUT_PAUSED,
        OBS_WEBSOCKET_OUTPUT_RESUMED
    }

    public class OutputStatus
    {
        public bool IsActive { get; set; }
    }

    public class StreamingServiceSettings
    {
        public string Server { get; set; }

        public string Key { get; set; }
    }

    public class StreamingService
    {
        public string Type { get; set; }

        public StreamingServiceSettings Settings { get; set; }
    }

    public class SceneBasicInfo
    {
        public string Name { get; set; }
    }

    public class GetSceneListInfo
    {
        public List<SceneBasicInfo> Scenes { get; set; } = new List<SceneBasicInfo>();
    }

    public class InputBasicInfo
    {
        public string InputName { get; set; }
    }

    public class SceneItemDetails
    {
        public string SourceName { get; set; }

        public int ItemId { get; set; }
    }

    public class ObsVideoSettings
    {
        public int BaseWidth { get; set; }

        public int BaseHeight { get; set; }
    }
}
