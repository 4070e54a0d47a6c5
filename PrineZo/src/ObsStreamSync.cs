using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using OBSWebsocketDotNet;
using OBSWebsocketDotNet.Communication;
using OBSWebsocketDotNet.Types;
using Newtonsoft.Json.Linq;

namespace PrineZo
{
    /// <summary>
    /// Keeps OBS aligned with the one provider Live Stream has selected.
    ///
    /// The current server and key are read from OBS before anything is done.
    /// They are written only when they differ from the selected provider's
    /// values, and OBS must not be streaming.
    /// </summary>
    public static class ObsStreamSync
    {
        // OBS's own name for generic RTMP output. This is not a PrineZo
        // provider; it is the stock service type OBS expects.
        public const string CustomServiceType = "rtmp_custom";

        public const string LocalWebSocketUrl = "ws://127.0.0.1:4455";

        public const string ProcessName = "obs64";
        private static int _generation;

        public static ObsSyncDecision Decide(
            ObsStreamSnapshot snapshot,
            string prinezoServer,
            string prinezoKey)
        {
            // A blank server or an unusable key stops here, before the snapshot is looked at, so
            // nothing else is decided without both values.
            if (string.IsNullOrWhiteSpace(prinezoServer) ||
                !StreamProviders.ShouldApplyIngest(prinezoKey))
            {
                return ObsSyncDecision.NoStreamKey;
            }

            // Matching is tested before streaming, so a live OBS that already carries the right
            // settings reports AlreadyMatches rather than AlreadyStreaming.
            if (Matches(snapshot, prinezoServer, prinezoKey))
            {
                return ObsSyncDecision.AlreadyMatches;
            }

            // Reached only on a mismatch. Settings are never rewritten while OBS is live.
            if (snapshot.IsStreaming)
            {
                return ObsSyncDecision.AlreadyStreaming;
            }

            return ObsSyncDecision.Push;
        }

        /// <summary>
        /// Only a custom RTMP service with the same server and key counts as a match.
        /// </summary>
        public static bool Matches(ObsStreamSnapshot snapshot, string prinezoServer, string prinezoKey)
        {
            // Any other service type is a mismatch even if its server and key are equal, so a push
            // switches OBS to custom RTMP.
            if (!string.Equals(
                    snapshot.ServiceType, CustomServiceType, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return ServerEquals(snapshot.Server, prinezoServer) &&
                KeyEquals(snapshot.Key, prinezoKey);
        }

        /// <summary>
        /// Compares servers ignoring case, surrounding spaces and one trailing slash.
        /// </summary>
        public static bool ServerEquals(string left, string right)
        {
            return string.Equals(
                NormalizeServer(left), NormalizeServer(right), StringComparison.OrdinalIgnoreCase);
        }

        public static bool KeyEquals(string left, string right)
        {
            // Keys are case-sensitive and only surrounding spaces are ignored, so " abc " matches
            // "abc" but "ABC" does not.
            return string.Equals((left ?? "").Trim(), (right ?? "").Trim(), StringComparison.Ordinal);
        }

        public static string NormalizeServer(string server)
        {
            string value = (server ?? "").Trim();
            if (value.EndsWith('/'))
            {
                value = value[..^1];
            }

            return value;
        }

        public static string StatusName(string providerId)
        {
            // Every id that does not normalize to YouTube, Facebook or Vimeo is shown as MUX.com.
            return StreamProviders.Normalize(providerId) switch
            {
                "YouTube" => "YouTube",
                "Facebook" => "Facebook",
                "Vimeo" => "Vimeo",
                _ => "MUX.com"
            };
        }

        public static string UpdatedStatus(string providerId)
        {
            return $"OBS updated to {StatusName(providerId)}";
        }

        public static string AlreadyStreamingStatus(string providerId)
        {
            return $"OBS is already streaming. Not changed to {StatusName(providerId)}.";
        }

        /// <summary>
        /// Whether an OBS Studio process is running.
        /// </summary>
        public static bool IsProcessRunning()
        {
            try
            {
                // Only the 64-bit process name is looked for. Any failure while listing processes
                // is reported as OBS not running.
                return Process.GetProcessesByName(ProcessName).Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string NotRunningStatus() => Strings.LiveStream_ObsNotRunning;

        public static string WebSocketOffStatus() => Strings.LiveStream_ObsWebSocketOff;

        /// <summary>
        /// Looks up the process on every call, so the wording follows whether OBS is running at
        /// that moment.
        /// </summary>
        public static string UnavailableStatus() => ReachStatus(IsProcessRunning(), false);

        public static string WrongPasswordStatus() => Strings.LiveStream_ObsPasswordMismatch;

        /// <summary>
        /// Picks the status line for a failed connection.
        /// </summary>
        public static string ReachStatus(bool processRunning, bool authenticationFailed)
        {
            // A password failure wins over the process check, because OBS must be running to
            // reject the password.
            if (authenticationFailed) return WrongPasswordStatus();
            return processRunning ? WebSocketOffStatus() : NotRunningStatus();
        }

        public static ObsSyncReport WrongPassword()
        {
            return new ObsSyncReport(ObsSyncDecision.WrongPassword, WrongPasswordStatus());
        }

        /// <summary>
        /// The report for a connection that could not be made.
        /// </summary>
        public static ObsSyncReport Unavailable()
        {
            return ReachFailure(IsProcessRunning(), false);
        }

        /// <summary>
        /// Names the failure once, for callers that already know whether OBS is running.
        /// </summary>
        public static ObsSyncReport ReachFailure(bool processRunning, bool authenticationFailed)
        {
            // Authentication failures get their own decision, WrongPassword. Every other failure
            // is ObsUnavailable.
            if (authenticationFailed) return WrongPassword();
            return new ObsSyncReport(
                ObsSyncDecision.ObsUnavailable,
                ReachStatus(processRunning, authenticationFailed: false));
        }

        /// <summary>
        /// Tells "wrong password" apart from "not running" so the panel can
        /// point at the setting that was entered rather than at OBS Studio.
        /// </summary>
        public static ObsSyncReport FromConnectException(Exception ex)
        {
            return FromConnectException(ex, IsProcessRunning());
        }

        /// <summary>
        /// For callers that already know whether OBS is running.
        /// </summary>
        public static ObsSyncReport FromConnectException(Exception ex, bool processRunning)
        {
            // No key or server is passed, so only the WebSocket password is removed from this
            // message.
            LogWithoutSecrets("Could not connect to OBS", ex, "", "", warning: false);
            return ReachFailure(processRunning, LooksLikeAuthenticationFailure(ex));
        }

        /// <summary>
        /// Replaces each secret of four or more characters in the text with "(hidden)".
        /// </summary>
        public static string RedactSecrets(string text, params string[] secrets)
        {
            string result = text ?? "";
            if (secrets is null)
            {
                return result;
            }

            foreach (string secret in secrets)
            {
                string value = (secret ?? "").Trim();
                // Secrets are trimmed first. Shorter ones are skipped so that a one- to
                // three-character value does not blank out ordinary words in the log.
                if (value.Length < 4)
                {
                    continue;
                }

                result = result.Replace(value, "(hidden)", StringComparison.Ordinal);
            }

            return result;
        }

        /// <summary>
        /// Returns the disposition. Callers that have UI resources show the
        /// matching status label.
        /// </summary>
        public static ObsSyncReport Apply(IOBSWebsocket obs)
        {
            string mode = StreamProviders.ActiveId();
            string prinezoServer = StreamProviders.SavedIngestUrl(mode);
            string prinezoKey = StreamProviders.ActiveStreamKey(mode);

            // Same guard as Decide, repeated so OBS is not contacted at all when there is nothing
            // to apply.
            if (string.IsNullOrWhiteSpace(prinezoServer) ||
                !StreamProviders.ShouldApplyIngest(prinezoKey))
            {
                return new ObsSyncReport(ObsSyncDecision.NoStreamKey, "");
            }

            ObsStreamSnapshot snapshot;
            try
            {
                snapshot = Read(obs);
            }
            catch (Exception ex)
            {
                LogWithoutSecrets("Could not read the OBS stream service", ex, prinezoKey, prinezoServer, warning: true);
                return new ObsSyncReport(
                    ObsSyncDecision.CouldNotRead,
                    "LorleVel™ could not read the OBS stream settings.");
            }

            ObsSyncDecision decision = Decide(snapshot, prinezoServer, prinezoKey);
            if (decision == ObsSyncDecision.AlreadyMatches ||
                decision == ObsSyncDecision.NoStreamKey)
            {
                // Nothing changed, so the status is empty and ApplyLabel hides the label.
                return new ObsSyncReport(decision, "");
            }

            if (decision == ObsSyncDecision.AlreadyStreaming)
            {
                string already = AlreadyStreamingStatus(mode);
                SimpleFileLogger.LogInfo(
                    $"OBS is already streaming. Stream settings were not changed. Active service is {StatusName(mode)}.");
                return new ObsSyncReport(decision, already);
            }

            try
            {
                // Written as custom RTMP so that the next read, through Matches, finds the same
                // type, server and key.
                obs.SetStreamServiceSettings(new StreamingService
                {
                    Type = CustomServiceType,
                    Settings = new StreamingServiceSettings
                    {
                        Server = prinezoServer,
                        Key = prinezoKey
                    }
                });
            }
            catch (Exception ex)
            {
                LogWithoutSecrets("Could not set the OBS stream service", ex, prinezoKey, prinezoServer);
                return new ObsSyncReport(
                    ObsSyncDecision.CouldNotUpdate,
                    Strings.LiveStream_StreamSettingsFailed);
            }

            string updated = UpdatedStatus(mode);
            SimpleFileLogger.LogInfo(
                $"OBS stream service updated to {StatusName(mode)}.");
            return new ObsSyncReport(decision, updated);
        }

        /// <summary>
        /// Starts a sync in the background and publishes its result, unless a
        /// newer request has been made in the meantime.
        /// </summary>
        public static void RequestSync()
        {
            // During a manual screenshot session OBS is left alone unless
            // Live Stream is on screen.
            if (FormManualScreenshotCapture.IsSessionOpen && !LiveStreamIsOnScreen())
            {
                return;
            }

            // A connection Live Stream already holds is reused rather than
            // opened beside it.
            if (FormLiveStream.TrySyncOpenConnection())
            {
                return;
            }

            // Each request takes a new generation. A slower earlier run sees a newer number when
            // it finishes and drops its report.
            int generation = Interlocked.Increment(ref _generation);
            // The password is read here, before the background task starts, so the run uses the
            // value in effect when the sync was requested.
            string password = WebSocketPassword();

            _ = Task.Run(() =>
            {
                ObsSyncReport report = ConnectApplyDisconnect(password);
                // Only the latest request publishes, so an older result cannot overwrite a newer
                // one.
                if (generation != Volatile.Read(ref _generation))
                {
                    return;
                }

                Publish(report);
            });
        }

        /// <summary>
        /// Shows the result wherever a panel is listening, on the UI thread,
        /// and warns with a dialog when the report asks for it.
        /// </summary>
        public static void Publish(ObsSyncReport report)
        {
            if (report is null)
            {
                return;
            }

            Form owner = UiOwner();
            // Reports are marshalled onto the owner's UI thread. With no owner handle, publishing
            // continues on the calling thread.
            if (owner is not null && owner.InvokeRequired)
            {
                owner.BeginInvoke(new Action(() => Publish(report)));
                return;
            }

            // Panels are updated only for a non-empty status, so an unchanged result leaves the
            // existing label alone.
            if (report.Status.Length > 0)
            {
                if (FormLiveStream.TryGetOpen(out FormLiveStream live) && live.Visible)
                {
                    live.ShowObsSyncStatus(report);
                }

                if (FormApplicationSettings.Instance is { Visible: true } settings)
                {
                    settings.ShowObsSyncStatus(report);
                }
            }

            // No warning dialog is shown during a manual screenshot session, even when the report
            // asks for one.
            if (report.ShowsWarning &&
                report.Status.Length > 0 &&
                !FormManualScreenshotCapture.IsSessionOpen)
            {
                OwnedDialog.ShowMessage(
                    owner,
                    report.Status,
                    "OBS",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// True only while Live Stream's own window is showing.
        /// </summary>
        private static bool LiveStreamIsOnScreen()
        {
            return FormLiveStream.TryGetOpen(out FormLiveStream live) && live.Visible;
        }

        public static void ApplyLabel(Label label, ObsSyncReport report)
        {
            label.Text = report.Status;
            // An empty status hides the label. Only a push or a match is shown in green, and every
            // other decision in red.
            label.Visible = report.Status.Length > 0;
            bool synced =
                report.Decision == ObsSyncDecision.Push ||
                report.Decision == ObsSyncDecision.AlreadyMatches;
            label.ForeColor = synced ? System.Drawing.Color.DarkGreen : System.Drawing.Color.DarkRed;
        }

        private static ObsStreamSnapshot Read(IOBSWebsocket obs)
        {
            (string serviceType, string server, string key) = ReadStreamService(obs);
            OutputStatus status = obs.GetStreamStatus();

            // Without a stream status, whether OBS is live is unknown, so the read fails and Apply
            // reports CouldNotRead.
            if (status is null)
            {
                throw new InvalidOperationException("OBS did not report stream status.");
            }

            return new ObsStreamSnapshot(serviceType, server, key, status.IsActive);
        }

        /// <summary>
        /// Reads the stream service type, server and key. The raw request is
        /// used where possible so that non-text values are read safely.
        /// </summary>
        private static (string serviceType, string server, string key) ReadStreamService(IOBSWebsocket obs)
        {
            // The raw request runs only on the concrete client. Other IOBSWebsocket
            // implementations use the typed call.
            OBSWebsocket client = obs as OBSWebsocket;
            JObject response = client?.SendRequest("GetStreamServiceSettings", null);

            if (response is null)
            {
                // A concrete client with no response yields all nulls, which never match, so a
                // non-streaming OBS is then pushed.
                if (obs is OBSWebsocket)
                {
                    return (null, null, null);
                }

                StreamingService stream = obs.GetStreamServiceSettings();
                return (stream?.Type, stream?.Settings?.Server, stream?.Settings?.Key);
            }

            JToken settings = response["streamServiceSettings"];
            return (
                TextOf(response["streamServiceType"]),
                TextOf(settings?["server"]),
                TextOf(settings?["key"]));
        }

        /// <summary>
        /// Reads a settings value as text.
        /// </summary>
        internal static string TextOf(JToken token)
        {
            if (token is null)
            {
                return null;
            }

            // Strings are returned as they are, and null or undefined gives null. Numbers and
            // booleans come back as their ToString text, for example 1935 gives "1935".
            switch (token.Type)
            {
                case JTokenType.String:
                    return (string)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Object:
                    // An object carries its text in "value".
                    JToken value = token["value"];
                    // A "value" that is missing or not a string gives null.
                    return value?.Type == JTokenType.String ? (string)value : null;
                case JTokenType.Array:
                    return null;
                default:
                    return token.ToString();
            }
        }

        /// <summary>
        /// Opens its own connection, applies the sync and closes the connection again.
        /// </summary>
        private static ObsSyncReport ConnectApplyDisconnect(string password)
        {
            OBSWebsocket obs = new OBSWebsocket();
            using ManualResetEventSlim connected = new ManualResetEventSlim(false);

            // Written from socket event handlers on other threads, hence the Interlocked and
            // Volatile access.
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
                // A close before any open also releases the wait, so a refused login ends early
                // instead of waiting the full 4 seconds.
                if (Volatile.Read(ref opened) == 0)
                {
                    connected.Set();
                }
            };

            try
            {
                ObsWebSocketConnect.Connect(obs, ObsWebSocketSettings.Url(), password ?? "");

                // Treated as a failure when the 4-second wait times out, when the socket closed
                // before opening, or when it has since dropped.
                if (!connected.Wait(TimeSpan.FromSeconds(4)) ||
                    Volatile.Read(ref opened) == 0 ||
                    !obs.IsConnected)
                {
                    // Close code 4009 is obs-websocket's authentication-failed code.
                    if (closeCode == 4009)
                    {
                        return WrongPassword();
                    }

                    return Unavailable();
                }

                return Apply(obs);
            }
            catch (Exception ex)
            {
                return FromConnectException(ex);
            }
            finally
            {
                // Disconnect errors are swallowed so they cannot replace the report already
                // returned.
                try
                {
                    obs.Disconnect();
                }
                catch
                {
                }
            }
        }

        internal static string WebSocketPassword()
        {
            return ObsWebSocketSettings.Password();
        }

        /// <summary>
        /// Live Stream's window when its handle exists, otherwise Application
        /// Settings. Null when neither window has a handle.
        /// </summary>
        private static Form UiOwner()
        {
            // Live Stream is preferred as owner. A form without a handle cannot marshal through
            // BeginInvoke.
            if (FormLiveStream.TryGetOpen(out FormLiveStream liveStream) &&
                liveStream.IsHandleCreated)
            {
                return liveStream;
            }

            if (FormApplicationSettings.Instance is { IsHandleCreated: true } settings)
            {
                return settings;
            }

            return null;
        }

        private static bool LooksLikeAuthenticationFailure(Exception ex)
        {
            // A heuristic: either the exception type name or its message is checked, and a "401"
            // anywhere in the message counts as an authentication failure.
            string typeName = ex.GetType().Name;
            if (typeName.Contains("Authentication", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            string message = ex.Message ?? "";
            return message.Contains("Authentication", StringComparison.OrdinalIgnoreCase) ||
                message.Contains("401", StringComparison.Ordinal);
        }

        /// <summary>
        /// Logs the failure with the key, server and WebSocket password removed from its message.
        /// </summary>
        private static void LogWithoutSecrets(
            string message,
            Exception ex,
            string key,
            string server,
            bool warning = false)
        {
            string detail = RedactSecrets(ex.Message, key, server);
            string password = WebSocketPassword();
            // Unlike RedactSecrets, the password is removed at any length, including one short
            // enough to appear inside other words.
            if (!string.IsNullOrEmpty(password))
            {
                detail = detail.Replace(password, "(hidden)", StringComparison.Ordinal);
            }

            string line = $"{message} ({ex.GetType().Name}). {detail}";

            // The expected failures are warnings.
            if (warning)
            {
                SimpleFileLogger.LogWarning(line, ex);
                return;
            }

            SimpleFileLogger.LogError(line, ex);
        }
    }
}
