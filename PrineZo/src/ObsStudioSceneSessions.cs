/*
 * Opens OBS through obs-websocket on a worker thread and waits up to four seconds for the
 * connection. It returns either a session with the scene names and current program scene, or an
 * empty result whose WrongPassword comes from the close code. The Connected and Disconnected
 * handlers share the opened flag, close code and wait event. The session keeps the socket open
 * until disposed and remembers the last scene it read or set.
 */
using OBSWebsocketDotNet;

namespace PrineZo;

/// <summary>Opens OBS Studio through its WebSocket: a session with the scene list, or why not.</summary>
public sealed class ObsStudioSceneSessions : IObsSceneSessionFactory
{
    private static readonly TimeSpan ConnectWait = TimeSpan.FromSeconds(4);

    public Task<ObsSceneOpenResult> OpenAsync(string url, string password, CancellationToken cancellationToken = default)
    {
        // A token already cancelled stops the task before Open runs; once running, only the
        // connection wait watches the token.
        return Task.Run(() => Open(url, password, cancellationToken), cancellationToken);
    }

    private static ObsSceneOpenResult Open(string url, string password, CancellationToken cancellationToken)
    {
        var obs = new OBSWebsocket();
        using var connected = new ManualResetEventSlim(false);
        // Plain ints so the event handlers, which may run on other threads, can use Interlocked
        // and Volatile.
        int opened = 0;
        int closeCode = -1;
        obs.Connected += (_, _) =>
        {
            Interlocked.Exchange(ref opened, 1);
            connected.Set();
        };
        obs.Disconnected += (_, info) =>
        {
            Interlocked.Exchange(ref closeCode, (int)info.ObsCloseCode);
            // A disconnect only wakes the waiter while no connection has opened, which lets a
            // refused log-in end the wait early.
            if (Volatile.Read(ref opened) == 0)
            {
                connected.Set();
            }
        };

        try
        {
            ObsWebSocketConnect.Connect(obs, url, password ?? "");
            // Fails on a timeout, on being woken by a disconnect, or when the socket no longer
            // reports itself connected.
            if (!connected.Wait(ConnectWait, cancellationToken) || Volatile.Read(ref opened) == 0 || !obs.IsConnected)
            {
                Close(obs);
                // 4009 is obs-websocket's authentication-failed close code.
                return new ObsSceneOpenResult { WrongPassword = Volatile.Read(ref closeCode) == 4009 };
            }

            // Unnamed scenes are dropped. A failure here falls to the general catch and gives an
            // empty result with WrongPassword false.
            var scenes = obs.GetSceneList().Scenes.Select(scene => scene.Name).Where(name => !string.IsNullOrEmpty(name)).ToList();
            string current;
            // Not knowing the current scene is not fatal; the session starts with an empty
            // CurrentScene.
            try { current = obs.GetCurrentProgramScene() ?? ""; }
            catch (Exception) { current = ""; }
            return new ObsSceneOpenResult { Session = new Session(obs, scenes, current) };
        }
        catch (OperationCanceledException)
        {
            Close(obs);
            // The socket is closed first, then the cancellation is rethrown so the caller sees it
            // rather than an empty result.
            throw;
        }
        catch (Exception ex)
        {
            Close(obs);
            SimpleFileLogger.LogWarning("OBS could not be opened for scene switching. " + ex.GetType().Name);
            return new ObsSceneOpenResult();
        }
    }

    /// <summary>
    /// Errors are swallowed so a cleanup path never replaces the outcome being returned.
    /// </summary>
    private static void Close(OBSWebsocket obs)
    {
        try { obs.Disconnect(); }
        catch (Exception) { }
    }

    private sealed class Session : IObsSceneSession
    {
        private readonly OBSWebsocket _obs;

        public Session(OBSWebsocket obs, IReadOnlyList<string> scenes, string current)
        {
            _obs = obs;
            Scenes = scenes;
            CurrentScene = current;
        }

        public IReadOnlyList<string> Scenes { get; }

        public string CurrentScene { get; private set; }

        public Task<string> GetCurrentSceneAsync(CancellationToken cancellationToken)
        {
            // Reading the scene also refreshes CurrentScene.
            return Task.Run(() => CurrentScene = _obs.GetCurrentProgramScene() ?? "", cancellationToken);
        }

        public Task<bool> TrySetSceneAsync(string sceneName, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                try
                {
                    // CurrentScene changes only after the set call returns; any exception leaves
                    // it unchanged and gives false.
                    _obs.SetCurrentProgramScene(sceneName);
                    CurrentScene = sceneName;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }, cancellationToken);
        }

        public ValueTask DisposeAsync()
        {
            Close(_obs);
            return default;
        }
    }
}
